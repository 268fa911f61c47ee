/*
 * Turns this object about z in fixed steps counted in frames, not time: one step every UpdateDelay
 * + 2 frames, cycling through rotateCount + 1 angles.
 */
using UnityEngine;

namespace Game.ExtendUI
{
    public class RotationImage : MonoBehaviour
    {
        public float RotateAngle = 30;
        public int UpdateDelay = 10;
        public int rotateCount = 12;//预留，有些图不能旋转360度

        private int rotateCounter = 0;
        private int updateCounter = 0;

        private void Update()
        {
            if (updateCounter > UpdateDelay)
            {
                updateCounter = 0;
                this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotateCounter * RotateAngle));
                // With 12 steps of 30 degrees, the angles run 0, 30, …, 360 and then wrap back to
                // 0.
                if (rotateCounter == rotateCount)
                {
                    rotateCounter = 0;
                }
                else
                {
                    ++rotateCounter;
                }
            }
            else
            {
                ++updateCounter;
            }
        }
    }
}
