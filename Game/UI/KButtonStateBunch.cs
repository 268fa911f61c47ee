/*
 * Holds one current state string and pushes it to every IStateChangeable found under its
 * GameObject when it changes while active, and again on Start and OnEnable. The child list is
 * gathered once in Awake, so children added later are not reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

namespace Game.UI
{
	///<summary>负责管理button里面的子控件</summary>
	[ExecuteInEditMode]
	public class KButtonStateBunch : UIBehaviour, IStateChangeable
	{
		private List<IStateChangeable> _stateChangeableChildren;
		private string _currentState;
        
		protected override void Awake() {

			CreateStateChangeableList();

			base.Awake();
			// obj is set here and cleared in OnDestroy; the State setter checks it to tell whether
			// the object has been destroyed.
			obj = gameObject;
		}

		protected override void Start() {

			UpdateChildrenState();
            
			base.Start();
		}

		protected override void OnEnable() {

			UpdateChildrenState();

			base.OnEnable();
		}

		private void CreateStateChangeableList() {
			_stateChangeableChildren = KComponentUtil.GetStateChangeableChildren(gameObject);
		}

		public string State {
			get {
				return _currentState;
			}
			set {

				// Equal values return early, so repeated pointer events do not touch the children.
				if (_currentState == value)
					return;

				_currentState = value;

				// While inactive or after destruction, only the value is stored. The next OnEnable
				// pushes it to the children.
				if (obj != null && IsActive()) {
					UpdateChildrenState();
				}
			}
		}

		private void UpdateChildrenState() {

			foreach (IStateChangeable stateChangeable in _stateChangeableChildren) {
				stateChangeable.State = _currentState;
			}
		}

        private GameObject obj;
		/// <summary>
        /// 当对象即将销毁执行此函数
        /// </summary>
        protected override void OnDestroy()
        {
            obj = null;
            base.OnDestroy();
        }
    }
}
