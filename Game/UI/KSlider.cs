/*
 * A Slider that draws its fill by setting ScaleX on the StateImage of "fillArea/fill" to the
 * slider value, and forwards pointer events as string states to every IStateChangeable child.
 * Start turns off Selectable transitions and sets the normal state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

namespace Game.UI
{
	public class KSlider : Slider, IKContainer
	{
		private string _currentState;
		private GameObject _fillGo;
		private StateImage _fillImage;
		private List<IStateChangeable> _stateChangeableChildren;

		protected override void Awake() {
			CreateChildren();
			AddEventListener();

			base.Awake();
		}

		protected override void Start() {
			transition = Selectable.Transition.None;
			SetState(KButtonState.NORMAL);

			base.Start();
		}

		private void CreateChildren() {
			_fillGo = GetChild("fillArea/fill");
			_fillImage = _fillGo.GetComponent<StateImage>();

			// The child list is taken once, so state children added later do not receive states.
			_stateChangeableChildren = GetStateChangeableChildren();
		}

		private void AddEventListener() {
			onValueChanged.AddListener(OnSliderValueChange);
		}

		private void OnSliderValueChange(float value) {
			// The raw value becomes the scale, so it equals the fill fraction only while the
			// slider's range is 0 to 1; with a max of 10 a value of 5 scales the fill by 5.
			_fillImage.ScaleX = value;
		}

		/// <summary>
		/// These handlers ignore interactable and do not call the base Slider or Selectable
		/// handlers.
		/// </summary>
		public override void OnPointerDown(PointerEventData evtData) {
			SetState(KButtonState.DOWN);
		}

		public override void OnPointerUp(PointerEventData evtData) {
			SetState(KButtonState.NORMAL);
		}

		public override void OnPointerEnter(PointerEventData evtData) {
			SetState(KButtonState.OVER);
		}

		public override void OnPointerExit(PointerEventData evtData) {
			SetState(KButtonState.NORMAL);
		}

		private void SetState(string state) {
			if (state == _currentState)
				return;

			_currentState = state;

			foreach (IStateChangeable stateChangeable in _stateChangeableChildren) {
				stateChangeable.State = _currentState;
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
