/*
 * Keeps an ordered list of items cloned from a hidden child named item, adds a KListItemBase
 * subclass component and data to each, and places them in a grid. Every add or remove calls
 * UpdateItemListLayout, which repositions all items, renumbers their Index and names to match list
 * order, resizes the list to fit, and records its extent along the scroll axis for
 * CalculateTotalPage. Items report clicks by Index, and the list turns that into a single
 * selection and raises onSelectedIndexChanged. Changes to gaps, padding or direction take effect
 * only at the next add or remove.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class KList : KContainer
    {
        /// <summary>
        /// Layout renames each item to this prefix plus its position, for example item_0.
        /// </summary>
        public const string ITEM_PREFIX = "item_";
        public const int DEFAULT_GAP = 3;

        public struct KListPadding
        {
            public int top;
            public int right;
            public int bottom;
            public int left;
        }

        public enum KListDirection
        {
            Column,
            Row
        }

        protected List<KListItemBase> _itemList = new List<KListItemBase>();
        protected GameObject _template;

        private int _columnGap = DEFAULT_GAP;
        private int _rowGap = DEFAULT_GAP;
        /// <summary>
        /// The defaults give one column with unlimited rows, so items stack downward; SetDirection
        /// fixes one of the two counts and sets the other to int.MaxValue, which marks the free
        /// axis.
        /// </summary>
        private int _columnCount = 1;
        private int _rowCount = int.MaxValue;
        private KListDirection _direction;
        private KListPadding _padding = new KListPadding();
        /// <summary>
        /// Width (Row) or height (Column) of the list after the last layout, padding included.
        /// </summary>
        private float finalListRightOrBottom;

        /// <summary>
        /// Item last chosen by a click; null until the first click and after that item is removed.
        /// </summary>
        private KListItemBase _selectedItem = null;
        public KComponentEvent<int> onSelectedIndexChanged = new KComponentEvent<int>();
        protected override void Awake()
        {
            InitItemTemplate();
        }

        protected void InitItemTemplate()
        {
            // Needs a child found by the path item; it stays hidden and serves only as the source
            // for clones.
            _template = GetChild("item");
            _template.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
        }
        public virtual void SetPadding(int top, int right, int bottom, int left)
        {
            _padding.top = top;
            _padding.right = right;
            _padding.bottom = bottom;
            _padding.left = left;
        }

        public virtual void SetGap(int columnGap, int rowGap)
        {
            _columnGap = columnGap;
            _rowGap = rowGap;
        }

        /// <summary>
        /// count is the number of columns for Column and the number of rows for Row; for example,
        /// Row with 1 puts every item on one horizontal line.
        /// </summary>
        public virtual void SetDirection(KListDirection direction, int count)
        {
            _direction = direction;
            if (direction == KListDirection.Column)
            {
                _columnCount = count;
                _rowCount = int.MaxValue;
            }
            else
            {
                _columnCount = int.MaxValue;
                _rowCount = count;
            }
        }

        public List<KListItemBase> ItemList
        {
            get { return _itemList; }
        }


        public void SetDataList<T>(List<object> dataList) where T : KListItemBase
        {
            // Appends one item per entry without clearing earlier items, and lays out once after
            // the whole batch rather than once per item.
            foreach (object data in dataList)
            {
                GameObject go = GameObject.Instantiate(_template);
                go.name = _template.name;
                // The template's local position, rotation and scale are kept under the list, so
                // a scaled canvas does not rescale items; layout then overwrites anchoredPosition.
                go.transform.SetParent(gameObject.transform, false);
                go.SetActive(true);

                T item = go.AddComponent<T>();
                item.Data = data;

                _itemList.Add(item);

                AddItemEventListener(item);
            }

            UpdateItemListLayout();
        }

        public T AddItem<T>(object data) where T : KListItemBase
        {
            return this.AddItemAt<T>(data, _itemList.Count);
        }

        public T AddItemAt<T>(object data, int index) where T : KListItemBase
        {
            GameObject go = GameObject.Instantiate(_template);
            go.name = _template.name;
            go.transform.SetParent(gameObject.transform, false);
            go.SetActive(true);

            T item = go.AddComponent<T>();
            item.Data = data;
            // Inserting shifts the later items; the layout call below renumbers them so each Index
            // matches its new position.
            _itemList.Insert(index, item);
            AddItemEventListener(item);

            UpdateItemListLayout();
            return item;
        }

        protected virtual void UpdateItemListLayout()
        {
            RectTransform listTransform = GetComponent<RectTransform>();
            // 记录当前列表的最大宽度和最大高度
            float listRight = 0;
            float listBottom = 0;
            for (int i = 0; i < _itemList.Count; i++)
            {
                KListItemBase item = _itemList[i];
                RectTransform itemTransform = item.GetComponent<RectTransform>();

                float x, y;
                if (_columnCount != int.MaxValue)
                {
                    // Column mode fills each row from left to right and wraps after _columnCount;
                    // for example, with 3 columns, item 4 lands in column 1 of row 1. Each step
                    // uses this item's own size plus the gap.
                    x = _padding.left + i % _columnCount * (itemTransform.sizeDelta.x + _columnGap);
                    y = _padding.top + i / _columnCount * (itemTransform.sizeDelta.y + _rowGap);
                }
                else
                {
                    // Row mode fills each column from top to bottom and wraps after _rowCount;
                    // with _rowCount 1, item i sits at left padding + i × (width + column gap),
                    // for example 0, 30, 60 for width 20 and gap 10.
                    x = _padding.left + i / _rowCount * (itemTransform.sizeDelta.x + _columnGap);
                    y = _padding.top + i % _rowCount * (itemTransform.sizeDelta.y + _rowGap);
                }

                float right = x + itemTransform.sizeDelta.x + _padding.right;
                if (right > listRight)
                {
                    listRight = right;
                }

                float bottom = y + itemTransform.sizeDelta.y + _padding.bottom;
                if (bottom > listBottom)
                {
                    listBottom = bottom;
                }

                // y grows downward in this math, so it is negated for anchoredPosition.
                itemTransform.anchoredPosition = new Vector2(x, -y);

                // Index and name are refreshed for every item on each layout, which keeps click
                // indices and RemoveItem(item) in step with list order.
                item.Index = i;
                item.name = ITEM_PREFIX + i;
            }

            // The list is sized to the furthest item edge plus padding; with no items it becomes 0
            // by 0.
            listTransform.sizeDelta = new Vector2(listRight, listBottom);
            if (_direction == KListDirection.Row)
            {
                finalListRightOrBottom = listRight;
            }
            else
            {
                finalListRightOrBottom = listBottom;
            }
        }

        public int CalculateTotalPage(Vector2 viewTransform)
        {
            // Takes the ceiling of extent over view size along the scroll axis; for example, an
            // extent of 250 in a 100-wide view gives 3 pages, 300 gives exactly 3, and an empty
            // list gives 0.
            if (_direction == KListDirection.Row)
            {
                if ((finalListRightOrBottom % viewTransform.x) != 0)
                {
                    return (int)(finalListRightOrBottom / viewTransform.x) + 1;
                }
                else
                {
                    return (int)(finalListRightOrBottom / viewTransform.x);
                }
            }
            else
            {
                if ((finalListRightOrBottom % viewTransform.y) != 0)
                {
                    return (int)(finalListRightOrBottom / viewTransform.y) + 1;
                }
                else
                {
                    return (int)(finalListRightOrBottom / viewTransform.y);
                }
            }
        }

        private void AddItemEventListener(KListItemBase item)
        {
            item.onClicked.AddListener(OnItemClicked);
        }

        private void RemoveItemEventListener(KListItemBase item)
        {
            item.onClicked.RemoveAllListeners();
        }

        private void OnItemClicked(int index)
        {
            KListItemBase item = _itemList[index];
            // Clicking the item that is already selected raises no event.
            if (item == _selectedItem)
            {
                return;
            }
            if(_selectedItem!=null)
            {
                _selectedItem.IsSelected = false;
            }
            _selectedItem = item;
            _selectedItem.IsSelected = true;
            onSelectedIndexChanged.Invoke(index);
        }

        public KListItemBase RemoveItem(int index)
        {
            KListItemBase item = _itemList[index];
            if (item != null)
            {
                // A removed item that was selected leaves no selection behind.
                if (item == _selectedItem)
                {
                    _selectedItem = null;
                }
                // The item is removed from the list and the rest are laid out first, so the
                // remaining items are renumbered before this one is torn down.
                _itemList.RemoveAt(index);
                UpdateItemListLayout();
                item.Dispose();
                // Clears every click listener on the item, not only the one this list added.
                RemoveItemEventListener(item);
                item.transform.parent = null;
                DestroyImmediate(item.gameObject);
                return item;
            }
            return null;
        }

        public KListItemBase RemoveItem(KListItemBase item)
        {
            return RemoveItem(item.Index);
        }

        public KListItemBase this[int index]
        {
            get
            {
                return _itemList[index];
            }
        }

        public abstract class KListItemBase : KContainer, IPointerClickHandler
        {
            public KComponentEvent<int> onClicked = new KComponentEvent<int>();


            public virtual bool IsSelected { get; set; }

            public virtual int Index { get; set; }

            public virtual object Data { get; set; }

            /// <summary>
            /// Each subclass must supply Awake, which is where any setup of its children goes.
            /// </summary>
            protected abstract override void Awake();

            public virtual void OnPointerClick(PointerEventData evtData)
            {
                // Reports the position set by the last layout; the list maps it back to this item.
                onClicked.Invoke(Index);
            }

            public virtual void Dispose()
            {
                Data = null;
            }
        }

        public class KListItem : KListItemBase
        {
            protected override void Awake()
            {
            }
        }
    }
}
