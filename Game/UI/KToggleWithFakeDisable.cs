/*
 * A KToggle that can look disabled while it stays enabled. While FakeDisable is true, every
 * pointer and enable hook shows "fake_disable" instead of its usual state, and clicks don't change
 * the value. Setting IsClickValid to false drops the next click only.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI
{
    public class KToggleWithFakeDisable : KToggle
    {
        public const string FAKE_DISABLE = "fake_disable";

        private bool fakeDisable;

        public bool IsClickValid { get; set; }

        #region life cycle functions

        protected override void Awake()
        {
            IsClickValid = true;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // Base Start has just set "normal"; this replaces it while fake-disabled.
            SetState(FakeDisable ? FAKE_DISABLE : "normal");
        }

        #endregion


        public override void OnPointerClick(PointerEventData eventData)
        {
            if (FakeDisable == false && IsClickValid)
            {
                base.OnPointerClick(eventData);
            }

            // The flag is reset whether or not the click went through, so a false value swallows
            // just one click.
            IsClickValid = true;
        }

        public override void OnPointerUp(PointerEventData evtData)
        {
            // The base handler still raises OnPointerUpEvent; this call then replaces the "normal"
            // state that the base set.
            base.OnPointerUp(evtData);
            SetState(FakeDisable ? FAKE_DISABLE : "normal");
        }

        public override void OnPointerDown(PointerEventData evtData)
        {
            base.OnPointerDown(evtData);
            // The base handler sets "down" and raises OnPointerDownEvent even while fake-disabled;
            // the state is then swapped.
            SetState(FakeDisable ? FAKE_DISABLE : "down");
        }

        public override void OnPointerEnter(PointerEventData evtData)
        {
            SetState(FakeDisable ? FAKE_DISABLE : "over");
        }

        public override void OnPointerExit(PointerEventData evtData)
        {
            base.OnPointerExit(evtData);
            SetState(FakeDisable ? FAKE_DISABLE : "normal");
        }




        protected override void OnEnable()
        {
            base.OnEnable();
            SetState(FakeDisable ? FAKE_DISABLE : "normal");
        }

        public bool FakeDisable
        {
            get { return fakeDisable; }
            set
            {
                // A change is shown at once and returns the toggle to "normal", even while it is
                // pressed or hovered.
                if (value != fakeDisable)
                {
                    fakeDisable = value;
                    SetState(fakeDisable ? FAKE_DISABLE : "normal");
                }
            }
        }
    }
}
