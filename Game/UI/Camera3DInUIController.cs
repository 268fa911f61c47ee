/*
 * Places this transform at a rotated offset from Target only when UpdateCamera is called; nothing
 * here runs per frame.
 */
using UnityEngine;

namespace Game.UI
{
	public class Camera3DInUIController : MonoBehaviour
	{
		public GameObject Target=null;
		public Vector3 Rotation= Vector3.zero;
		public float Distance=0;
		public Vector3 SelfRotation;
		public float PosX=0;
		public float PosY=0;

		public void UpdateCamera ()
		{
			if (Target == null)
				return;




			// The offset (PosX, PosY, -Distance) is rotated by Rotation, so Distance backs the
			// camera off along the rotated -Z axis.
			transform.position = Target.transform.position + Quaternion.Euler (Rotation) * new Vector3 (PosX, PosY, -Distance);

			transform.localEulerAngles = SelfRotation;
		}

	}
}
