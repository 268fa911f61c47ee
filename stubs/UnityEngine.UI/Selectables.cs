// Stand-in for the Unity engine's UI, not the real one: the controls the project builds on, with
// the members that it calls.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation,
        }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private bool m_Interactable = true;

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Stores value clamped to 0..1; true when that changed the field.
        /// </summary>
        internal static bool SetClamped(ref float field, float value)
        {
            float clamped = Mathf.Clamp(value, 0f, 1f);
            bool changed = clamped != field;
            field = clamped;
            return changed;
        }

        /// <summary>
        /// Every pointer handler does nothing in this stub; in Unity they track the pressed and
        /// hovered state and play the transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition
        {
            None,
            Fade,
        }

        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Setting a group unregisters from the old one and registers with the new one.
        /// </summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                // Registers even while disabled in this stub; Unity registers only an active
                // toggle and, when it is on, turns the group's others off.
                if (value != null)
                {
                    value.RegisterToggle(this);
                }
            }
        }

        /// <summary>
        /// An enabled toggle is in its group; a disabled one leaves it and keeps the reference.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            base.OnDisable();
        }

        /// <summary>
        /// Turning on first turns the group's others off, then raises onValueChanged.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Turning off the group's only toggle that is on is allowed here; Unity keeps it
                // on unless the group allows switching off, which is off by default.
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (value && m_Group != null)
                {
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any mouse button toggles in this stub; Unity's Toggle reacts to the left button
            // only.
            if (IsActive() && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>
        /// Clamped to 0..1; a change raises onValueChanged.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // This stub always clamps to 0..1; Unity clamps to minValue..maxValue, which
                // default to 0 and 1.
                if (SetClamped(ref m_Value, value))
                {
                    onValueChanged.Invoke(m_Value);
                }
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private Direction m_Direction;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public Direction direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        /// <summary>
        /// Clamped to 0..1; a change raises onValueChanged.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                if (SetClamped(ref m_Value, value))
                {
                    onValueChanged.Invoke(m_Value);
                }
            }
        }

        /// <summary>
        /// Clamped to 0..1; raises no event.
        /// </summary>
        public float size
        {
            get { return m_Size; }
            set { SetClamped(ref m_Size, value); }
        }
    }
}
