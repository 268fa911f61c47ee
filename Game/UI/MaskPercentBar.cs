/*
 * Clamps a fill value to 0..1 and shows it by sliding the first child across the bar's own width;
 * Percent is a 0..100 view of the same value.
 */
using UnityEngine;

namespace Game.UI
{
    public class MaskPercentBar : KContainer, IPercentBar
    {
        private float _value = 0f;

        public int Percent
        {
            get { return (int)(_value * 100f); }
            // 50 gives 0.5; the getter truncates, so 0.999 reads as 99.
            set { Value = value * 0.01f; }
        }

        public float Value
        {
            get { return _value; }
            set
            {
                // Setting an equal value returns early, so the child is not moved. Setting 0 first
                // thing does nothing, since _value starts at 0.
                if (value != _value)
                {
                    _value = Mathf.Max(0, Mathf.Min(1, value));
                    // Width is read on each change, so a resized bar only updates on the next new
                    // value.
                    RectTransform barRT = this.GetComponent<RectTransform>();
                    float barWidth = barRT.sizeDelta.x;
                    // Slides the first child left by the unfilled part: width 200 at 0.25 gives x
                    // = -150, 1 gives 0, 0 gives -200.
                    float xPos = _value * barWidth - barWidth;
                    RectTransform barFillRT = transform.GetChild(0).gameObject.GetComponent<RectTransform>();
                    Vector2 barFillAp = barFillRT.anchoredPosition;
                    barFillRT.anchoredPosition = new Vector2(xPos, barFillAp.y);
                }
            }
        }
    }
}
