/*
 * Tweens the object with DOTween from its start position plus StartPos to its start position plus
 * EndPos, ping-ponging forever when isLoop is set, otherwise going there and back once.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.UIEffect
{
	public class UIEffectMove : MonoBehaviour {

		public Vector3 StartPos;
		public Vector3 EndPos;
		public float Time;
		public bool isLoop;
		void Start () {

			Vector3 endPos = this.transform.localPosition + EndPos;
			this.transform.localPosition += StartPos;
			if (isLoop) {
				this.transform.DOLocalMove (endPos, Time, false).SetLoops (-1, LoopType.Yoyo);
			} else {
				this.transform.DOLocalMove (endPos, Time, false).SetLoops (2, LoopType.Yoyo);
			}
		}
	}
}
