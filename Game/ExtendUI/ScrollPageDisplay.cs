/*
 * Draws one dot per page in a KList laid out as a single row with gaps of 10, lights the dot of
 * the current page, and centres itself horizontally over a mask.
 */
using System;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Game.ExtendUI
{
    [RequireComponent(typeof(KList))]
    [ExecuteInEditMode]
    public class ScrollPageDisplay : UIBehaviour
    {
        private int _currentPage;
        private KList _list;

        protected override void Awake()
        {
            CreateChildren();
            base.Awake();
        }

        private void CreateChildren()
        {
            _list = GetComponent<KList>();
            // With a single row, each new dot is placed to the right of the previous one.
            _list.SetDirection(KList.KListDirection.Row, 1);
            _list.SetGap(10, 10);
        }

        /// <summary>
        /// Replaces the dots of an earlier total and lights the first; total must be at least 1
        /// for the dot lookup to succeed.
        /// </summary>
        public void SetTotalPage(int total)
        {
            // Removing index 0 until the list is empty clears the old dots; each removal lays out
            // the remaining dots again.
            while (_list.ItemList.Count > 0)
            {
                _list.RemoveItem(0);
            }
            _currentPage = 0;
            for (int i = 0; i < total; i++)
            {
                _list.AddItem<ScrollPageDisplayListItem>(null);
            }
            _list[_currentPage].IsSelected = true;
        }

        public void SetCurrentPage(int current)
        {
            // current must be a valid dot index; the old dot is switched off before the new one is
            // lit.
            if (current != _currentPage)
            {
                _list[_currentPage].IsSelected = false;
                _list[current].IsSelected = true;
                _currentPage = current;
            }
        }

        public void UpdatePosition(RectTransform maskRect)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            // Centres this object over the mask; for example, a mask at x 100 that is 600 wide,
            // with this object 200 wide, gives 100 + 200 = 300.
            float offsetx = maskRect.anchoredPosition.x + (maskRect.sizeDelta.x - rectTransform.sizeDelta.x) * 0.5f;
            rectTransform.anchoredPosition = new Vector2(offsetx, rectTransform.anchoredPosition.y);
        }
        
    }
}
