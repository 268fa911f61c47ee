/*
 * Scales a RectTransform's size relative to the size it had at Awake, so repeated Resize calls
 * don't compound.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Game.UI
{
    public class ImageResizer : UIBehaviour
    {
        private float _scaleX = 1f;
        private float _scaleY = 1f;

        private RectTransform _transform;
        private Vector2 _originalSize;

        protected override void Awake()
        {
            _transform = this.GetComponent<RectTransform>();
            _originalSize = new Vector2(_transform.sizeDelta.x, _transform.sizeDelta.y);
        }

        public void Resize(float scaleX, float scaleY)
        {
            _scaleX = scaleX;
            _scaleY = scaleY;
            // Before Awake the scale is only stored, and Awake does not apply it later.
            if (_transform != null)
            {
                // For example, an original size of 100x40 with scale (2, 0.5) gives 200x20.
                _transform.sizeDelta = new Vector2(_originalSize.x * _scaleX, _originalSize.y * _scaleY);
            }
        }
    }
}
