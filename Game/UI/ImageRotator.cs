/*
 * Rotates a UI element about its own centre on the Z axis. Awake moves the pivot to the centre. It
 * also shifts the anchored position by half the width and height, which keeps the element in place
 * when the pivot was at the top left.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Game.UI
{
    public class ImageRotator : UIBehaviour
    {
        private RectTransform _rect;
        private float _angleZ;
        public float foo;

        protected override void Awake()
        {
            _rect = this.GetComponent<RectTransform>();
            Vector2 oldAp = _rect.anchoredPosition;
            _rect.anchoredPosition = new Vector2(oldAp.x + _rect.sizeDelta.x * 0.5f, oldAp.y - _rect.sizeDelta.y * 0.5f);
            _rect.pivot = new Vector2(0.5f, 0.5f);
        }

        public float angleZ
        {
            get { return _angleZ; }
            set
            {
                // The remainder keeps the sign: 370 stores 10 and -370 stores -10.
                _angleZ = value % 360.0f;
                RotateZ(_angleZ);
            }
        }

        private void RotateZ(float angle)
        {
			_rect.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }
}
