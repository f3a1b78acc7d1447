/*
 * Drives the left panel's tab buttons. A button click only calls the matching left panel action on
 * the frontend proxy and does not change any visuals. The visuals change when the frontend raises
 * TabChangedEvent: the matching button's ToggleSprite is checked and all the others are unchecked.
 * Awake builds the Tab-to-button map this lookup depends on and subscribes through a weak event
 * handle.
 */
using Alpha;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Priteza.WP.ViewModel.UiState;
using FrontEnd.UnityGL.UI.CustomControls;

namespace FrontEnd.UnityGL.UI
{
    public class LeftPanelUI : MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields
        Frontend _frontend;
        UiHelper _helper;                                 
        #endregion

        #region UI References
        public GameObject AperturesTabButton;
        public GameObject JointTabButton;
        public GameObject RegionTabButton;
        public GameObject SaniTabButton;
        public GameObject TileTabButton;
        public GameObject WallTabButton;
        public GameObject MaterialTabButton;

        /// <summary>
        /// Filled once in Awake with one entry per tab. Add throws on a duplicate key, and a Tab
        /// with no entry makes the lookup in SelectTab throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Tab, GameObject> _tabs = new Dictionary<Tab, GameObject>();
        #endregion

        #region Properties
        public WeakEventHandle Handle { get; private set; }
        #endregion

        #region Methods
        public void Awake()
        {
            Handle = new WeakEventHandle();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            // WallTabButton is keyed by Tab.WallMural, matching OnWallTabButtonClick, which
            // requests OnWallMuralTabClick.
            _tabs.Add(Tab.WallMural, WallTabButton);
            _tabs.Add(Tab.Aperture, AperturesTabButton);
            _tabs.Add(Tab.Sani, SaniTabButton);
            _tabs.Add(Tab.Region, RegionTabButton);
            _tabs.Add(Tab.Tile, TileTabButton);
            _tabs.Add(Tab.Joint, JointTabButton);
            _tabs.Add(Tab.Material, MaterialTabButton);

            _frontend.Proxy.WeakEvents.LeftPanel.TabChangedEvent.SubscribeTo(this, OnTabChanged);            
        }

        private void OnTabChanged(Tab tabPage)
        {
            SelectTab(tabPage);
        }

        public void OnWallTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnWallMuralTabClick();
        }

        public void OnTileTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnTileTabClick();
        }

        public void OnRegionTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnRegionTabClick();
        }

        public void OnJointTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnJointTabClick();
        }

        public void OnAperturesTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnApertureTabClick();
        }

        public void OnSaniTabButtonClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnSaniTabClick();
        }

        public void OnMaterialTabClick()
        {
            _frontend.Proxy.Actions.LeftPanel.OnMaterialTabClick();
        }

        private void SelectTab(Tab tab)
        {
            SetTabActive(_tabs[tab]);
            // Every other entry is unchecked, so exactly one mapped button stays checked. For
            // example, selecting Tile checks TileTabButton and unchecks the other six.
            foreach(var otherTab in _tabs.Where(n => n.Key != tab))
            {
                SetTabInactive(otherTab.Value);
            }            
        }

        private void SetTabActive(GameObject tab)
        {
            tab.GetComponent<ToggleSprite>().IsChecked = true;
        }

        private void SetTabInactive(GameObject tab)
        {
            tab.GetComponent<ToggleSprite>().IsChecked = false;
        }
        #endregion
    }
}
