/*
 * Shows a 0 to 1 fill by scaling the StateImage on the same object horizontally; Percent maps
 * whole percents onto that value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
    public class SimplePercentBar : UIBehaviour, IPercentBar
    {
        private float _value = 0f;
        private StateImage _bar;
        
        protected override void Start()
        {
            _bar = this.GetComponent<StateImage>();
        }

        protected void Update()
        {
        }

        public int Percent
        {
            // The cast truncates, so a value of 0.999 reads as 99.
            get { return (int)(_value * 100f); }
            set { Value = value * 0.01f; }
        }

        public float Value
        {
            get { return _value; }
            set
            {
                // Clamps to 0..1, so Percent 150 gives 1. Value must only be set after Start,
                // since _bar is assigned there.
                _value = Mathf.Max(0, Mathf.Min(1, value));
                _bar.ScaleX = _value;
            }
        }
    }
}
