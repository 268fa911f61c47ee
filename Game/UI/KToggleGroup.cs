/*
 * Wraps Unity's ToggleGroup to track the selected toggle as an index into a list of child KToggles
 * that have a group set. It raises onSelectedIndexChanged when a toggle turning on moves that
 * index, and from SetInitIndex. The list is rebuilt in Awake and on each register or unregister. A
 * listener on every listed toggle keeps _selectedIndex in step. The index is the position of the
 * first listed toggle that is on, and -1 means none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToggleGroup = UnityEngine.UI.ToggleGroup;
using UnityEngine.Events;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class KToggleGroup : ToggleGroup, IKContainer
    {
        /// <summary>
        /// Positions in this list are the indices used by SelectIndex, the indexer and the change
        /// event.
        /// </summary>
        private List<KToggle> _toggleList = new List<KToggle>();

        private int _selectedIndex = -1;

        public KComponentEvent<int> onSelectedIndexChanged = new KComponentEvent<int>();

        protected override void Awake()
        {
            UpdateToggleList();
            UpdateSelectIndex();

            base.Awake();
        }

        private void UpdateToggleList()
        {
            _toggleList.Clear();
            // The parameterless call skips inactive objects, so only active descendants are
            // listed.
            KToggle[] toggles = this.GetComponentsInChildren<KToggle>();

            foreach (KToggle toggle in toggles)
            {
                // Removing the listener before adding it keeps a rebuild from attaching it twice.
                // The check accepts any group, not only this one, and unlisted toggles keep no
                // listener.
                toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
                if (toggle.group != null)
                {
                    _toggleList.Add(toggle);
                    toggle.onValueChanged.AddListener(OnToggleValueChanged);
                }
            }
        }

        private void OnToggleValueChanged(bool isOn)
        {
            // An off event only clears the index once no tracked toggle is on; the event fires
            // only when the first on toggle in list order changes.
            if (isOn)
            {
                // For example, with the index at 2, turning toggle 0 on while 2 stays on moves the
                // index to 0 and fires the event. Turning toggle 3 on instead keeps the index at 2
                // and fires nothing.
                int lastSelectIndex = _selectedIndex;
                UpdateSelectIndex();
                if (lastSelectIndex != _selectedIndex)
                {
                    TriggerChangeEvent();
                }
            }
            else if (!_toggleList.Exists(toggle => toggle.isOn))
            {
                _selectedIndex = -1;
            }
        }

        private void TriggerChangeEvent()
        {
            onSelectedIndexChanged.Invoke(_selectedIndex);
        }

        private void UpdateSelectIndex()
        {
            _selectedIndex = -1;
            for (int i = 0; i < _toggleList.Count; i++)
            {
                KToggle toggle = _toggleList[i];
                if (toggle.isOn == true)
                {
                    _selectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the live list, so callers see later rebuilds.
        /// </summary>
        public List<KToggle> GetToggleList()
        {
            return _toggleList;
        }

        public KToggle this[int index]
        {
            get { return _toggleList[index]; }
        }

        public int SelectIndex
        {
            get { return _selectedIndex; }
            set
            {
                // A value below zero clears all toggles; otherwise it must be less than the toggle
                // count. _selectedIndex is set before the toggle turns on, so if that toggle's on
                // event recomputes the same index, no change event is raised.
                if (value != _selectedIndex)
                {
                    // -1 selects none: every toggle is turned off.
                    if (value < 0)
                    {
                        SetAllToggleFalse();
                        return;
                    }
                    _selectedIndex = value;
                    _toggleList[_selectedIndex].isOn = true;
                }
            }
        }

        public void SetInitIndex(int index)
        {
            // A negative index is ignored. Every toggle is cleared and the index is set before the
            // target turns on, so its own on event normally finds no change, and
            // TriggerChangeEvent raises the event.
            if (index > -1 && index != _selectedIndex)
            {
                SetAllToggleFalse();
                _selectedIndex = index;
                _toggleList[_selectedIndex].isOn = true;
                TriggerChangeEvent();
            }
        }

        public void SetAllToggleFalse()
        {
            for (int i = 0; i < _toggleList.Count; i++)
            {
                _toggleList[i].isOn = false;
            }

            // Raises no event, since off events raise none.
            _selectedIndex = -1;
        }

        public void RegisterToggle(KToggle toggle)
        {
            // The group must be set before the rebuild, because only toggles with a group are
            // listed. The toggle must also be an active descendant to appear in the list.
            toggle.group = this;
            base.RegisterToggle(toggle);
            UpdateToggleList();
            UpdateSelectIndex();
        }

        public void UnregisterToggle(KToggle toggle)
        {
            toggle.group = null;
            base.UnregisterToggle(toggle);
            UpdateToggleList();
            UpdateSelectIndex();
        }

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
