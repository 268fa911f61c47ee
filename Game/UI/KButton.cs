/*
 * A Button whose look is driven by a KButtonStateBunch on the same object. Pointer down, up, enter
 * and exit become the string states in KButtonState, and the interactable property becomes normal
 * or disable. Unity's own Selectable transitions are turned off in Start, so only the state
 * children change appearance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

namespace Game.UI
{
	public class KButton : Button, IKContainer
	{
		
		private KButtonStateBunch _stateBunch;
        
		protected override void Awake() {

			// SetState writes through this reference with no check, so the GameObject must carry a
			// KButtonStateBunch.
			_stateBunch = GetComponent<KButtonStateBunch>();

			base.Awake();
		}

		protected override void Start() {

			//不能过场过渡动态效果
			transition=Selectable.Transition.None;

			base.Start();

			// A button that starts non-interactive keeps whatever state the bunch already holds.
			if (!interactable)
				return;

			SetState(KButtonState.NORMAL);
		}

		public override void OnPointerDown(PointerEventData evtData) {

			if (!interactable)
				return;

			SetState(KButtonState.DOWN);
		}

		public override void OnPointerUp(PointerEventData evtData) {

			if (!interactable)
				return;

			SetState(KButtonState.NORMAL);
		}

		public override void OnPointerEnter(PointerEventData evtData) {

			if (!interactable)
				return;

			SetState(KButtonState.OVER);
		}

		public override void OnPointerExit(PointerEventData evtData) {

			if (!interactable)
				return;

			SetState(KButtonState.NORMAL);
		}

		private void SetState(string state) {
			_stateBunch.State = state;
		}

		/// <summary>
		/// This hides Selectable.interactable rather than overriding it, so the normal/disable swap
		/// only happens when the property is set through a KButton reference.
		/// </summary>
		public bool interactable {
			get {
				return base.interactable;
			}
			set {


				if (value == true) {
					SetState(KButtonState.NORMAL);

				} else {
					SetState(KButtonState.DISABLE);
				}
				base.interactable = value;
			}
		}

		public GameObject GetChild(string childPath) {
			return KComponentUtil.GetChild(gameObject, childPath);
		}

		public T GetChildComponent<T>(string childPath) where T : UnityEngine.Component {
			return KComponentUtil.GetChildComponent<T>(gameObject, childPath);
		}

		public List<IStateChangeable> GetStateChangeableChildren() {
			return KComponentUtil.GetStateChangeableChildren(gameObject);
		}
	}

}
