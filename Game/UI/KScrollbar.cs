/*
 * A Scrollbar that sizes its handle by scaling the StateImage on "handleArea/handle" from the
 * bar's size whenever the value changes, and mirrors pointer events as string states pushed to its
 * state children. Subclasses pick the direction in SetDirection, which runs in Awake before
 * children are found. Start resets value and size to 0 and sizes the handle once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Collections.Generic;

namespace Game.UI
{
	///<summary>workaround for the bug: can not auto update size when being drag</summary>
	public abstract class KScrollbar : Scrollbar, IKContainer
	{
		private string _currentState;
		private GameObject _handleGo;
		private GameObject _handleAreaGo;
		private List<IStateChangeable> _stateChangeableChildren;

		protected override void Awake ()
		{
			// The direction is set first so it is in place before any handle size is computed.
			SetDirection ();
			CreateChildren ();
			AddEventListener ();

			base.Awake ();
		}

		protected override void Start ()
		{
			transition = Selectable.Transition.None;
			SetState (KButtonState.NORMAL);

			// Both value and size are reset at start, then the handle is sized for them.
			value = 0f;
			size = 0;

			// With size 0 the computed scale is exactly 1, so the handle starts at its authored
			// size.
			UpdateHandleSize ();

			base.Start ();
		}

		protected virtual void SetDirection ()
		{
			direction = Direction.LeftToRight;
		}

		private void CreateChildren ()
		{
			_handleGo = GetChild ("handleArea/handle");
			_handleAreaGo = GetChild ("handleArea");

			_stateChangeableChildren = GetStateChangeableChildren ();
		}

		private void AddEventListener ()
		{
			onValueChanged.AddListener (OnScrollValueChanged);
		}

		private void OnScrollValueChanged (float value)
		{
			UpdateHandleSize ();
		}

		/// <summary>
		/// These handlers ignore interactable and do not call the base handlers, so Scrollbar's own
		/// pointer handling does not run.
		/// </summary>
		public override void OnPointerDown (PointerEventData evtData)
		{
			SetState (KButtonState.DOWN);
		}

		public override void OnPointerUp (PointerEventData evtData)
		{
			SetState (KButtonState.NORMAL);
		}

		public override void OnPointerEnter (PointerEventData evtData)
		{
			SetState (KButtonState.OVER);
		}

		public override void OnPointerExit (PointerEventData evtData)
		{
			SetState (KButtonState.NORMAL);
		}

		private void SetState (string state)
		{
			// Repeated states are skipped so children are only touched on a real change.
			if (state == _currentState)
				return;

			_currentState = state;

			foreach (IStateChangeable stateChangeable in _stateChangeableChildren) {
				stateChangeable.State = state;
			}
		}

		public void UpdateHandleSize ()
		{
			// Only handles with a StateImage are resized; others keep their current scale.
			StateImage handleImage = _handleGo.GetComponent<StateImage> ();
			if (handleImage != null) {
				RectTransform handleAreaRect = _handleAreaGo.GetComponent<RectTransform> ();
				RectTransform handleRect = _handleGo.GetComponent<RectTransform> ();

				// New size = area sizeDelta * size + handle sizeDelta, so scale = 1 + area * size
				// / handle. Area 200, size 0.25, handle 20 gives 200 * 0.25 + 20 = 70, a scale of
				// 3.5.
				if (direction == Direction.LeftToRight || direction == Direction.RightToLeft) {
					
					float imageOriginalWidth=handleRect.sizeDelta.x;
					float newWidth=handleAreaRect.sizeDelta.x * size +imageOriginalWidth;
					handleImage.ScaleX =newWidth / imageOriginalWidth;
				} else {

					float imageOriginalHeight=handleRect.sizeDelta.y;
					float newHeight=handleAreaRect.sizeDelta.y * size +imageOriginalHeight;
					handleImage.ScaleY =newHeight / imageOriginalHeight;
				}
			}
		}

		public GameObject GetChild (string childPath) {
			return KComponentUtil.GetChild (gameObject, childPath);
		}

		public T GetChildComponent<T> (string childPath) where T : UnityEngine.Component {
			return KComponentUtil.GetChildComponent<T> (gameObject, childPath);
		}

		public List<IStateChangeable> GetStateChangeableChildren () {
			return KComponentUtil.GetStateChangeableChildren (gameObject);
		}
	}

	/// <summary>
	/// Concrete horizontal scrollbar; its direction is the same LeftToRight the base SetDirection
	/// uses.
	/// </summary>
	public class KHScrollbar : KScrollbar
	{
		protected override void SetDirection ()
		{
			direction = Direction.LeftToRight;
		}
	}

}
