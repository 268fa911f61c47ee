/*
 * Spins up to five optional transforms about their local Z axis by RotationSpeed degrees each
 * frame.
 */
using UnityEngine;

namespace Game.UIEffect
{
	public class UIEffectRotateImage : MonoBehaviour {

		public float RotationSpeed=0f;
		public Transform Obj1=null;
		public Transform Obj2=null;
		public Transform Obj3=null;
		public Transform Obj4=null;
		public Transform Obj5=null;
		void Update () {
			if (Obj1 != null) {
				// The angle is per frame, not per second, so speed follows the frame rate: 2
				// degrees at 60 fps is 120 degrees a second.
				Obj1.Rotate(Vector3.forward,RotationSpeed);
			}
			if (Obj2 != null) {
				Obj2.Rotate(Vector3.forward,RotationSpeed);
			}
			if (Obj3 != null) {
				Obj3.Rotate(Vector3.forward,RotationSpeed);
			}
			if (Obj4 != null) {
				Obj4.Rotate(Vector3.forward,RotationSpeed);
			}
			if (Obj5 != null) {
				Obj5.Rotate(Vector3.forward,RotationSpeed);
			}
		}
	}
}
