/*
 * Extends Unity's Toggle so that its look comes from state names ("normal", "down", "over",
 * "disable") pushed to its direct IStateChangeable children. It also raises its own pointer
 * events. Awake collects those children once and hooks value changes so the "checkmark" child is
 * shown or hidden. Start turns off the built-in transitions and sets the first state and
 * checkmark. Every pointer override replaces the base handler, except OnPointerClick, which runs
 * the base toggle logic first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.UI
{
    public class KToggle : Toggle, IKContainer
    {
        public const string CHILD_CHECKMARK = "checkmark";

        /// <summary>
        /// 因为引擎内 toggle 一直不停的修改状态， 导致一些需求难以实现
        /// 所以增加 OnPointerUp 方法监听
        /// 同时， 因为引擎内 按钮在 onPointerUp 方法是不会执行的
        /// </summary>
        public delegate void DelegatePointerEventMethod();

        public delegate void DelegatePointerEventMethodWithArgs(Vector2 pos2d);

        public event DelegatePointerEventMethod OnPointerUpEvent;

        public event DelegatePointerEventMethodWithArgs OnPointerDownEvent;

        public event DelegatePointerEventMethod OnPointerExitEvent;

        public event DelegatePointerEventMethod OnPointerClickEvent;

        public int Index { get; set; }

        private string _currentState;

        /// <summary>
        /// Collected once in Awake, so children added later never receive states.
        /// </summary>
        private List<IStateChangeable> _stateChangeableChildren = null;


        // 因为toggle 的逻辑和我们的实际需求不一致， 所以我们万不得已过度的去重写父类
        #region life cycle functions

        protected override void Awake()
        {
            CreateChildren();
            AddEventListener();
            
            base.Awake();
        }



        protected override void Start()
        {
            // Turning off the Selectable and toggle transitions leaves the states pushed to
            // children to drive the visuals.
            this.transition = Selectable.Transition.None;
            toggleTransition = ToggleTransition.None;


            SetState("normal");
            UpdateCheckmark();
            
            base.Start();
        }




        // KToggle 因为继承了 toggle 但是需求与 toggle 相差甚远 所以 override 了大量 toggle 的事件
        // 这个在 toggle 看起来是有很多相似之处
        public override void OnPointerDown(PointerEventData evtData)
        {
            SetState("down");
            // Listeners receive the screen position where the press began.
            if (OnPointerDownEvent != null && OnPointerDownEvent.GetInvocationList().Length > 0)
            {
                OnPointerDownEvent(evtData.pressPosition);
            }
        }

        public override void OnPointerUp(PointerEventData evtData)
        {
			// Releasing returns the toggle to "normal" even if the pointer is still over it;
			// "over" comes back only on a new enter.
			SetState("normal");
            if (OnPointerUpEvent != null && OnPointerUpEvent.GetInvocationList().Length > 0)
            {
                OnPointerUpEvent();
            }
		}

        public override void OnPointerEnter(PointerEventData evtData)
        {
            SetState("over");
        }

        public override void OnPointerExit(PointerEventData evtData)
        {
            SetState("normal");

            if (OnPointerExitEvent != null && OnPointerExitEvent.GetInvocationList().Length > 0)
            {
                OnPointerExitEvent();
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base click toggles isOn, though a group may refuse to switch it off. Any change
            // fires onValueChanged, which refreshes the checkmark before this event's listeners
            // run.
            base.OnPointerClick(eventData);
            if (OnPointerClickEvent != null && OnPointerClickEvent.GetInvocationList().Length > 0)
            {
                OnPointerClickEvent();
            }
        }

        #endregion



        #region FakeDisable

        protected override void OnDisable()
        {
            // Disabling the component shows the "disable" state, and enabling it resets the state
            // to "normal".
            base.OnDisable();
            SetState("disable");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetState("normal");
        }

        #endregion

        protected void SetState(string state)
        {
            // Repeated states are ignored, so children are only touched on a real change. The
            // first call passes because _currentState starts null.
            if(_currentState == state)
            {
                return;
            }
            _currentState = state;

            if(_stateChangeableChildren != null)
            {
                foreach (IStateChangeable stateChildren in _stateChangeableChildren)
                {
                    stateChildren.State = _currentState;
                }
            }
        }

        private void CreateChildren()
        {
            _stateChangeableChildren = GetStateChangeableChildren();
        }

        private void AddEventListener()
        {
            onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            UpdateCheckmark();
        }

        private void UpdateCheckmark()
        {
            // The checkmark is looked up by the name search on every call and must exist, since
            // SetActive is called on the result directly.
            GetChild(CHILD_CHECKMARK).SetActive(isOn);
        }





        /// <summary>
        /// These three methods fulfil IKContainer by delegating to KComponentUtil with this object
        /// as the host.
        /// </summary>
        public GameObject GetChild(string childPath)
        {
            return KComponentUtil.GetChild(this.gameObject, childPath);
        }

        public T GetChildComponent<T>(string childPath) where T : Component
        {
            return KComponentUtil.GetChildComponent<T>(this.gameObject, childPath);
        }
        
        public List<IStateChangeable> GetStateChangeableChildren()
        {
            return KComponentUtil.GetStateChangeableChildren(this.gameObject);
        }


    }
}
