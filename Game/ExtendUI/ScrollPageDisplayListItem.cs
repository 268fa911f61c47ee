/*
 * Page-dot item for KList whose selected state is shown by turning its Image_spotlight child on or
 * off.
 */
using Game.UI;
using UnityEngine;

namespace Game.ExtendUI
{
    public class ScrollPageDisplayListItem : KList.KListItemBase
    {
        private GameObject _spotlightGo;

        protected override void Awake()
        {
            // Awake is abstract in the base class, so there is no base call; the spotlight starts
            // hidden.
            CreateChildren();
        }

        private void CreateChildren()
        {
            _spotlightGo = GetChild("Image_spotlight");
            ToggleSpotlight(false);
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // The base state is stored first, so the getter and the spotlight always match.
                base.IsSelected = value;
                ToggleSpotlight(value);
            }
        }

        private void ToggleSpotlight(bool isOn)
        {
            if (isOn)
            {
                _spotlightGo.SetActive(true);
            }
            else
            {
                _spotlightGo.SetActive(false);
            }
        }
    }
}
