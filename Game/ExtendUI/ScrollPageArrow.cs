/*
 * Shows the previous-page and next-page arrows, found by name under the KContainer on Awake,
 * according to the current page index.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.ExtendUI
{
    [RequireComponent(typeof(KContainer))]
    [ExecuteInEditMode]
    public class ScrollPageArrow : UIBehaviour
    {
        private KContainer _container;
        private GameObject _nextGo;
        private GameObject _prevGo;

        protected override void Awake()
        {
            CreateChildren();
            base.Awake();
        }

        private void CreateChildren()
        {
            _container = GetComponent<KContainer>();

            _nextGo = _container.GetChild("Image_arrowNext");
            _prevGo = _container.GetChild("Image_arrowPrev");
            
        }

        /// <summary>
        /// Both arrows are hidden first, then each one is shown only if a page lies on that side;
        /// for example, page 0 of 3 shows only next, page 2 of 3 shows only previous, and a single
        /// page shows neither.
        /// </summary>
        public void UpdateArrow(int current, int total)
        {
            HideArrow();
            if (current > 0)
            {
                _prevGo.SetActive(true);
            }
            if (current < total - 1)
            {
                _nextGo.SetActive(true);
            }
        }

        private void HideArrow()
        {
            _nextGo.SetActive(false);
            _prevGo.SetActive(false);
        }
    }
}
