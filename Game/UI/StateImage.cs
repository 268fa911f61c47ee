/*
 * Image states whose scale goes to the first active ImageResizer on this object or its children
 * rather than to localScale.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI
{
	public class StateImage : StateChangeable<Image>
	{
		protected override void UpdateScale() {
			ImageResizer imageResizer = GetComponentInChildren<ImageResizer>();

			if (imageResizer != null) {
				imageResizer.Resize(_scaleX, _scaleY);
			}
		}
	}
}
