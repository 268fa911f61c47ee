/*
 * Fakes an underline for a Text by cloning its object as a sibling, stripping every script except
 * Text, and replacing the clone's text with a run of underscores sized from the original string.
 */
using UnityEngine;
using System.Text;

using UnityEngine.UI;



namespace Game.UIEffect
{
	[RequireComponent(typeof(Text))]
	public class UnderLine : MonoBehaviour
	{
		private Transform underline;

		void Start ()
		{
			RectTransform txtTransform = this.transform as RectTransform;   //获取到文本的Transform
			underline = Instantiate (txtTransform, txtTransform.position, txtTransform.rotation);  //复制文本
			MonoBehaviour[] monoBehaviours = underline.GetComponents<MonoBehaviour> ();   //删掉所有脚本
			for (int i = 0; i < monoBehaviours.Length; i++) {
				// The clone's copy of this script is destroyed too, so the clone does not make an
				// underline of its own.
				if (!(monoBehaviours [i] is Text)) {
					Destroy (monoBehaviours [i]);
				}
			}
			// SetParent keeps the world position by default, so the clone stays over the text;
			// scale and size are copied afterwards.
			underline.SetParent (txtTransform.parent);
			underline.localScale = txtTransform.localScale;
			Text underlineText = underline.GetComponent <Text> ();
			underlineText.rectTransform.sizeDelta = txtTransform.sizeDelta;

			//将文字变为_  _用数量来定义的(1个中文占2个长度，1个英文占1个长度)

			StringBuilder stringBuilder = new StringBuilder ();
			for (int i = 0; i < Text_Length (underlineText.text); i++) {
				stringBuilder.Append ("_");
			}
			underlineText.text = stringBuilder.ToString ();
		}

		public GameObject GetUnderlineObject ()
		{
			if (underline != null) {
				return underline.gameObject;
			}
			return null;
		}

		public int Text_Length (string Text)
		{
			int length = 0;
			for (int i=0; i<Text.Length; i++) {
				// Width comes from Encoding.Default: a character that encodes to more than one
				// byte counts as 2, so the result depends on the platform's default encoding.
				byte[] bytes = System.Text.Encoding.Default.GetBytes (Text.Substring (i, 1));
				if (bytes.Length > 1) {
					length += 2;
				} else {
					length++;	
				}
			}
			return length;
		}
	}

}
