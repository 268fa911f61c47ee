/*
 * Wraps a prefab where a "mask" child carries Mask and ScrollRect and "mask/content" holds the
 * scrolled items. Awake caches these, the getters expose them, and RefreshContent points the
 * ScrollRect at the content child's RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI
{
	public class KScrollView : KContainer
	{
	    private GameObject _maskGo;
		private Mask _mask;
		private ScrollRect _scrollRect;
		private GameObject _contentGo;
		private GameObject _hScrollbarGo;
		private GameObject _vScrollbarGo;

		protected override void Awake() {
			CreateChildren();
		}

		private void CreateChildren() {
			_maskGo = GetChild("mask");
			_mask = _maskGo.GetComponent<Mask>();
			_scrollRect = _maskGo.GetComponent<ScrollRect>();
			_contentGo = GetChild("mask/content");
		}

		public Mask Mask {
			get {
				return _mask;
			}
		}

		public GameObject Content {
			get {
				return _contentGo;
			}
		}

		public ScrollRect ScrollRect {
			get {
				return _scrollRect;
			}
		}

		public GameObject HScrollbar {
			get {
				return _hScrollbarGo;
			}
		}

		public GameObject VScrollbar {
			get {
				return _vScrollbarGo;
			}
		}

		public void RefreshContent() {
			// Binds the ScrollRect to the cached "mask/content" object, which is then what the
			// ScrollRect moves.
			_scrollRect.content = _contentGo.GetComponent<RectTransform>();
		}
	}

}
