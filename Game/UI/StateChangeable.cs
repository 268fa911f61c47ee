/*
 * Shows one child GameObject per named state: each name in stateList is a child path, and setting
 * State hides all of them, activates the matching one and reapplies the stored X and Y scale to
 * it. Unknown names are ignored and leave the state as it was. StateChangeable<T> adds lookups of
 * a graphic component on the current or a named state's child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;

namespace Game.UI
{
	public abstract class StateChangeable : UIBehaviour, IStateChangeable
	{
		public string[] stateList;
		public string defaultState;

		protected string _currentState;

		public string State {
			get {
				return _currentState;
			}
                
			set {
				if (ChangeState(value)) {
					_currentState = value;
				}
			}
		}

		public bool ContainsState(string state) {
			// Exact string match, so "Normal" does not match "normal".
			return System.Array.IndexOf(stateList, state) != -1;
		}
        
		/// <summary>
		/// The order matters: hide all, show the new state, then rescale. UpdateScale reads
		/// _currentState, so it holds the new state by then.
		/// </summary>
		private bool ChangeState(string state) {

			if (ContainsState(state)) {
				HideAllStateGameObject();
				ShowStateGameObject(state);
				_currentState = state;
				UpdateCurrentStateGameObject();

				return true;
			}

			return false;
		}

		private void HideAllStateGameObject() {
			for (int i=0; i<stateList.Length; ++i) {
				// Every listed child must exist, since SetActive is called on each lookup result.
				GetStateGameObject(stateList[i]).SetActive(false);
			}
		}

		private void ShowStateGameObject(string state) {
			GetStateGameObject(state).SetActive(true);
		}

		protected GameObject GetStateGameObject(string name) {
			return KComponentUtil.GetChild(gameObject, name);
		}



		protected float _scaleX = 1.0f;
		protected float _scaleY = 1.0f;
		public virtual float ScaleX {
			get {
				return _scaleX;
			}
			set {
				// Equal values skip the rescale; any other value is applied to the current state's
				// child at once.
				if (value == _scaleX)
					return;

				_scaleX = value;
				UpdateCurrentStateGameObject();
			}
		}

		public virtual float ScaleY {
			get {
				return _scaleY;
			}
			set {
				if (value == _scaleY)
					return;

				_scaleY = value;
				UpdateCurrentStateGameObject();
			}
		}

		protected void UpdateCurrentStateGameObject() {
			UpdateScale();
		}

		protected virtual void UpdateScale() {
			// The scale lives on this component, not on the children, so switching state carries
			// the same scale over to the newly shown child.
			RectTransform rect = GetStateGameObject(_currentState).GetComponent<RectTransform>();
			rect.localScale = new Vector3(_scaleX, _scaleY, 1.0f);
		}
	}

	/// <summary>
	/// T is the graphic each state child is expected to carry, such as Image or Text.
	/// </summary>
	public class StateChangeable<T> : StateChangeable where T : UnityEngine.UI.MaskableGraphic
	{
		

		public T GetCurrentStateUIComponent() {
			return GetStateGameObject(_currentState).GetComponent<T>();
		}

		public T GetStateUIComponent(string stateName) {
			return GetStateGameObject(stateName).GetComponent<T>();
		}
	}



}
