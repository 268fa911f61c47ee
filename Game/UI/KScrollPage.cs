/*
 * Paged horizontal scroller: the "mask" child is the viewport and "mask/content" is shifted left
 * by one viewport width per page. A drag moves the content directly, with rubber-band resistance
 * outside the allowed band; on release a fixed velocity is set in the drag direction and
 * LateUpdate coasts the content, springing it back into a one-page band next to the current page,
 * until the velocity reaches zero and the page index is recomputed from the position. Optional
 * "arrow" and "pager" children and onCurrentPageChanged follow page changes. TotalPage should be
 * set before dragging, since it builds the rects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class KScrollPage : KContainer, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		
		
	

	    /// <summary>
	    /// Smooth time given to SmoothDamp when the content springs back from outside the moveable
	    /// band.
	    /// </summary>
	    [SerializeField]
		private float _elasticity = 0.1f;

		/// <summary>
		/// Per-second factor on coasting speed, applied as decelerationRate^deltaTime, so 0.135
		/// leaves 13.5% of the speed after one second.
		/// </summary>
		[SerializeField]
		private float _decelerationRate = 0.135f;
		/// <summary>
		/// Speed in units per second given to the content when a drag ends; its sign follows the
		/// drag. With the defaults, coasting alone covers about 4000 / ln(1/0.135) ≈ 2000 units, so
		/// narrower pages reach the band edge and spring back onto it.
		/// </summary>
		[SerializeField]
		private float _velocity = 4000;

        /// <summary>
        /// Non-zero while coasting after a drag; LateUpdate only recomputes the current page once
        /// this is zero and no drag is active.
        /// </summary>
        private float _currentVelocity;

	    public float elasticity
	    {
	        get
	        {
	            return _elasticity;
	        }
	        set
	        {
	            _elasticity = value;
	        }
	    }

	    public float decelerationRate
	    {
	        get
	        {
	            return _decelerationRate;
	        }
	        set
	        {
	            _decelerationRate = value;
	        }
	    }

	    public float velocity
	    {
	        get
	        {
	            return _velocity;
	        }
	        set
	        {
	            _velocity = value;
	        }
	    }

	    private Vector2 _prevContentPosition = Vector2.zero;
		private bool _isDragging;

		public bool IsDragging {
		
			get {
				return _isDragging;
			}
		}

		private RectTransform _viewTransform;
		private RectTransform _contentTransform;
		private Vector2 _pointerStartPosition;
		private Vector2 _contentStartPosition;
		/// <summary>
		/// _viewRect is the viewport rect captured in Awake; _contentRect follows the content's
		/// anchored position and is totalPage viewports wide; _moveableRect is the band the content
		/// must stay within before it springs back.
		/// </summary>
		private Rect _viewRect;
		private Rect _moveableRect;
		private Rect _contentRect;

		private int _totalPage;
		private int _currentPage;

		private Game.ExtendUI.ScrollPageArrow _pageArrow;
		private Game.ExtendUI.ScrollPageDisplay _pageDisplay;

		public KComponentEvent<int> onCurrentPageChanged = new KComponentEvent<int>();

		protected override void Awake() {
			
			CreateChildren();
			
			base.Awake ();
		}

		private void CreateChildren() {

			GameObject arrowGo = GetChild("arrow");
			if (arrowGo != null) {
				_pageArrow = arrowGo.GetComponent<Game.ExtendUI.ScrollPageArrow>();
			}

			GameObject pagerGo = GetChild("pager");
			if (pagerGo != null) {
				_pageDisplay = pagerGo.GetComponent<Game.ExtendUI.ScrollPageDisplay>();
			}

			_viewTransform = this.GetChildComponent <RectTransform>("mask");
			_contentTransform = this.GetChildComponent <RectTransform>("mask/content");
			// The viewport size is read once, so later resizes of the mask are not seen by the
			// paging maths.
			_viewRect = _viewTransform.rect;
		}

		public int TotalPage {
			get {
				return _totalPage;
			}
			// Setting the total snaps back to page 0, with the arrows and dots, and stops any
			// motion, but onCurrentPageChanged is not raised.
			set {

				_totalPage = value;

				if (_pageArrow != null) {
					_pageArrow.UpdateArrow(0, _totalPage);
				}

				if (_pageDisplay != null) {
					_pageDisplay.SetTotalPage(_totalPage);
					_pageDisplay.UpdatePosition(_viewTransform);
				}

				//将页面置为初始状态
				_currentVelocity = 0;
				_currentPage = 0;
				// Page n sits at viewRect.x - n * width; with x = -200 and width 400, page 0 is at
				// -200 and page 2 at -1000.
				float contentPositionX = _viewRect.x - _currentPage * _viewRect.width;
				_contentTransform.anchoredPosition = new Vector2(contentPositionX, _contentTransform.anchoredPosition.y);

				UpdateContentRect(_totalPage);
				UpdateMoveableRect(1);
			}
		}

		public Vector2 GetViewTransform() {
			return new Vector2(_viewRect.width,_viewRect.height);
		}

		public void SetCurrentPage(int page) {

			// Out-of-range pages are ignored; with TotalPage 0 every page is rejected.
			if (page > TotalPage -1 || page < 0)
				return;

			if (page != _currentPage) {
				
				_currentVelocity = 0;

				//回到指定页面
				float contentPositionX = _viewRect.x - page * _viewRect.width;
				_contentTransform.anchoredPosition = new Vector2(contentPositionX, _contentTransform.anchoredPosition.y);

				// This overload only moves _contentRect to the content's new position, keeping its
				// width.
				UpdateContentRect();
				UpdatePrevData();
				
				if (_pageArrow != null) {
					_pageArrow.UpdateArrow(page, _totalPage);
				}
				
				if (_pageDisplay != null) {
					_pageDisplay.SetCurrentPage(page);
				}
				
				// Listeners run before _currentPage and the band are updated, so a nested
				// SetCurrentPage from a listener compares against the old page.
				onCurrentPageChanged.Invoke(page);
				
				
				_currentPage = page;
				UpdateMoveableRect(1);
			}
		}

		private void UpdateContentRect(int totalPage)
		{
			_contentRect = new Rect(_viewRect.x, _viewRect.y, _viewRect.width * totalPage, _viewRect.height);
		}

		/// <summary>
		/// The band is (T-1) widths wide while the content is T widths, so the content's x may only
		/// range over one page width, [band.x - w, band.x]. Direction 1 allows the span between the
		/// current page and the previous one, -1 between the current and the next; at page 0 or the
		/// last page the band pins the content to that page. Example: w 400, viewRect.x -200, page
		/// 1, direction -1 gives band.x = -600, so x may run from -600 (page 1) to -1000 (page 2).
		/// </summary>
		private void UpdateMoveableRect(float moveDirection) {

			if (_currentPage == 0 && moveDirection == 1)
			{
				_moveableRect = new Rect(_viewRect.position.x, _viewRect.position.y, _viewRect.width * (_totalPage - 1), _viewRect.height);
			}
			else if (_currentPage == _totalPage - 1 && moveDirection == -1)
			{
				_moveableRect = new Rect(-(_totalPage-2) * _viewRect.width + _viewRect.position.x, _viewRect.position.y, _viewRect.width * (_totalPage - 1), _viewRect.height);
			}
			else if (moveDirection == 1)
			{
				_moveableRect = new Rect((1 - _currentPage) * _viewRect.width + _viewRect.position.x, _viewRect.position.y, _viewRect.width * (_totalPage - 1), _viewRect.height);
			}
			else if (moveDirection == -1)
			{
				_moveableRect = new Rect(-_currentPage * _viewRect.width + _viewRect.position.x, _viewRect.position.y, _viewRect.width * (_totalPage - 1), _viewRect.height);
			}
		}

		public void OnBeginDrag(PointerEventData evtData)
		{
			if (evtData.button != PointerEventData.InputButton.Left)
				return;

			if (!IsActive())
				return;

			_pointerStartPosition = Vector2.zero;

			//计算鼠标坐标和content起始坐标
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_viewTransform, evtData.position, evtData.pressEventCamera, out _pointerStartPosition);
			// The start position is kept so OnDrag places the content at start plus total pointer
			// movement instead of adding up per-event deltas.
			_contentStartPosition = _contentTransform.anchoredPosition;

			_isDragging = true;
			UpdateContentRect();
		}

		public void OnDrag (PointerEventData evtData)
		{

			if (evtData.button != PointerEventData.InputButton.Left)
				return;

			if (!IsActive())
				return;

			Vector2 pointerLocalCursor;
			//获取当前鼠标坐标
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_viewTransform, evtData.position, evtData.pressEventCamera, out pointerLocalCursor);

			//获取鼠标位置的偏移量
			float pointerDelta = pointerLocalCursor.x - _pointerStartPosition.x;
			//设置content的坐标
			float positionX = _contentStartPosition.x + pointerDelta;
			
			//使用橡皮筋特效，获取坐标的偏差
			float offsetX = CalculateOffset(positionX - _contentTransform.anchoredPosition.x);
			// The target is first clamped to the band edge, then pushed back outward by the rubber
			// amount, so past the edge the content lags further and further behind the pointer.
			// During a drag the band is the one left by the last release or page set.
			positionX += offsetX;
			if (offsetX != 0)
			{
				positionX -= RubberDelta(offsetX, _viewRect.width);
			}
			
			_contentTransform.anchoredPosition = new Vector2(positionX, _contentTransform.anchoredPosition.y);
		}

		public void OnEndDrag (PointerEventData evtData)
		{
			if (evtData.button != PointerEventData.InputButton.Left)
				return;

			_isDragging = false;

			Vector2 pointerLocalCursor;
			//获取当前鼠标坐标
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_viewTransform, evtData.position, evtData.pressEventCamera, out pointerLocalCursor);

			//获取鼠标的偏移量
			float pointerDelta = pointerLocalCursor.x - _pointerStartPosition.x;
			// A release with no horizontal movement leaves the velocity and band unchanged;
			// otherwise the band is rebuilt toward the neighbour in the drag's direction.
			if (pointerDelta != 0)
			{
				_currentVelocity = _velocity * Mathf.Sign(pointerDelta);
				UpdateMoveableRect(Mathf.Sign(pointerDelta));
			}
		}

		protected void LateUpdate()
		{
			if (!_isDragging && _currentVelocity != 0)
			{
				float positionX = CalculatePosition();
				
				if (positionX != _contentTransform.anchoredPosition.x)
				{
                    _contentTransform.anchoredPosition = new Vector2(positionX, _contentTransform.anchoredPosition.y);
				}
			}
			
			// Runs every idle frame; after SetCurrentPage the computed page already matches and
			// nothing is raised.
			if (!_isDragging && _currentVelocity == 0)
			{
				UpdateCurrentPage();
			}
			UpdatePrevData();
		}

		private float CalculatePosition()
		{
			// Unscaled time keeps the page animation running while Time.timeScale is 0.
			float deltaTime = Time.unscaledDeltaTime;
			
			//计算偏移量
			float offsetX = CalculateOffset(0);
			
			//content的起始坐标
			float startPositionX = _contentTransform.anchoredPosition.x;
			
			if (offsetX != 0)
			{
				//使用橡皮筋特效
				float velocityX = _currentVelocity;
				// SmoothDamp pulls the content toward the band edge, and the velocity it writes
				// back becomes _currentVelocity, so the spring both moves the page and brings the
				// speed down to rest.
				startPositionX = Mathf.SmoothDamp(_contentTransform.anchoredPosition.x, _contentTransform.anchoredPosition.x + offsetX, ref velocityX, _elasticity, Mathf.Infinity, deltaTime);
				_currentVelocity = velocityX;
			}
			else
			{
				//使用普通的动画效果
				_currentVelocity *= Mathf.Pow(_decelerationRate, deltaTime);
				// Speeds under 1 unit per second snap to zero, which ends the animation and lets
				// LateUpdate settle the page.
				if (Mathf.Abs(_currentVelocity) < 1f)
				{
					_currentVelocity = 0;
				}
				startPositionX += _currentVelocity * deltaTime;
			}
			
			return startPositionX;
		}

		private void UpdatePrevData()
		{
			 _prevContentPosition = _contentTransform.anchoredPosition;
		}
		
		
		/// <summary>
		/// For overstretch o and size s the extra movement is s * (1 - 1 / (0.55|o|/s + 1)) with
		/// o's sign; it grows slower than o and never reaches s. With s = 400 and o = 400 it is
		/// about 142.
		/// </summary>
		private float RubberDelta(float overStretching, float moveableSize)
		{
			return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / moveableSize) + 1))) * moveableSize * Mathf.Sign(overStretching);
		}
		
		private void UpdateContentRect()
		{
			_contentRect.position = _contentTransform.anchoredPosition;
		}
		
		private void UpdateCurrentPage()
		{
			// Rounds the content offset to whole pages: x = -1000, viewRect.x = -200, width 400
			// gives -round(-800 / 400) = 2.
			int currentPage = -(int)Math.Round((_contentRect.x - _viewRect.x) / _viewRect.width);

			// Only the upper bound is checked; an index past the last page leaves the page state
			// unchanged.
			if (currentPage > TotalPage -1) {
				return;
			}

			if (currentPage != _currentPage)
			{
				if (_pageArrow != null)
				{
					_pageArrow.UpdateArrow(currentPage, _totalPage);
				}

				if (_pageDisplay != null)
				{
					_pageDisplay.SetCurrentPage(currentPage);
				}

				onCurrentPageChanged.Invoke(currentPage);

				_currentPage = currentPage;
			}
		
		}
		
		/// <summary>
		/// Returns the shift that would bring the content, moved by delta, back inside the band:
		/// negative when its left edge lies right of the band's left edge, positive when its right
		/// edge falls short of the band's right edge, and zero inside the band or within 0.1 of it.
		/// </summary>
		private float CalculateOffset(float delta)
		{
			UpdateContentRect();
			
			float calculatedDelta = 0;
			
			float min = _contentRect.min.x;
			float max = _contentRect.max.x;
			
			min += delta;
			max += delta;
			
			if (min > _moveableRect.min.x)
			{
				calculatedDelta = _moveableRect.min.x - min;
			}
			else if (max < _moveableRect.max.x)
			{
				calculatedDelta = _moveableRect.max.x - max;
			}
			
			if (Mathf.Abs(calculatedDelta) < 0.1f)
			{
				calculatedDelta = 0;
			}
			
			return calculatedDelta;
		}
	}
    
}
