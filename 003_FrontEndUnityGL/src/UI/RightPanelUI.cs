/*
 * Shows one tab page of the right panel at a time and passes copy, paste, next, previous and
 * delete clicks to the frontend proxy. Awake maps each TabPage to its container object and sizes
 * the tab container to the Wall page without animation. It then subscribes to the proxy's
 * tab-change and copy/paste state events, which drive SelectTabPage and the button toggles. Each
 * tab switch resizes the tab container to the chosen page's widget height and plays a scale tween
 * that starts from the ratio of old height to new height.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using static Priteza.WP.ViewModel.UiState;

namespace FrontEnd.UnityGL.UI
{
    public class RightPanelUI : UnityEngine.MonoBehaviour, IWeakEventHandleOwner
    {
        #region Fields and Properties

        public UnityEngine.GameObject AperturesContainerObject;
        public UnityEngine.GameObject BlockContainerObject;
        public UnityEngine.GameObject CopyPasteInterfaceAttachment;
        public UnityEngine.GameObject JointContainerObject;
        public UnityEngine.GameObject MaterialContainerObject;
        public UnityEngine.GameObject RoofBevelContainerObject;
        public UnityEngine.GameObject RegionContainerObject;
        public UnityEngine.GameObject SaniContainerObject;
        public UnityEngine.GameObject TabContainer;
        public UnityEngine.GameObject TileContainerObject;
        public UnityEngine.GameObject WallContainerObject;
        public UnityEngine.GameObject CopyButton;
        public UnityEngine.GameObject PasteButton;
        private Frontend _frontend;
        private UiHelper _helper;

        /// <summary>
        /// Filled once in Awake; a TabPage value not added there makes SelectTabPage and
        /// UpdateTabContainerHeight throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<TabPage, UnityEngine.GameObject> _tabPages = new Dictionary<TabPage, UnityEngine.GameObject>();

        public WeakEventHandle Handle { get; private set; }

        #endregion

        #region Methods

        public void Awake()
        {
            // Created before the SubscribeTo calls below, which pass this component as the owner
            // of each subscription.
            Handle = new WeakEventHandle();

            _helper = UnityEngine.GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            // Add throws on a duplicate key, so each TabPage may appear only once; the map must be
            // complete before the tab-change subscription can call into it.
            _tabPages.Add(TabPage.Wall, WallContainerObject);
            _tabPages.Add(TabPage.Mural, BlockContainerObject);
            _tabPages.Add(TabPage.Aperture, AperturesContainerObject);
            _tabPages.Add(TabPage.Sani, SaniContainerObject);
            _tabPages.Add(TabPage.Region, RegionContainerObject);
            _tabPages.Add(TabPage.Tile, TileContainerObject);
            _tabPages.Add(TabPage.Joint, JointContainerObject);
            _tabPages.Add(TabPage.Material, MaterialContainerObject);
            _tabPages.Add(TabPage.RoofBevel, RoofBevelContainerObject);

            UpdateTabContainerHeight(TabPage.Wall, true);

            _frontend.Proxy.WeakEvents.RightPanel.TabPageChangedEvent.SubscribeTo(this, OnTabPageChange);

            _frontend.Proxy.WeakEvents.RightPanel.CopyButtonStateChangedEvent.SubscribeTo(this, CopyButtonStateChanged);
            _frontend.Proxy.WeakEvents.RightPanel.PasteButtonStateChangedEvent.SubscribeTo(this, PasteButtonStateChanged);

            // With OnUpdate, NGUI recomputes this widget's anchors every frame, so the copy/paste
            // attachment follows the container as its height changes.
            CopyPasteInterfaceAttachment.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        }

        private void CopyButtonStateChanged(bool b)
        {
            ToggleGenericButtonState(CopyButton, b);
        }

        private void PasteButtonStateChanged(bool b)
        {
            ToggleGenericButtonState(PasteButton, b);
        }

        /// <summary>
        /// The collider, the UIButton and the TextureColorToggle are switched together, so a
        /// disabled button receives no hits and shows the matching state.
        /// </summary>
        private void ToggleGenericButtonState(UnityEngine.GameObject button, bool state)
        {
            button.GetComponent<UnityEngine.BoxCollider>().enabled = state;
            button.GetComponent<UIButton>().enabled = state;
            button.GetComponent<CustomControls.TextureColorToggle>().State = state;
        }

        private void OnTabPageChange(TabPage tabPage)
        {
            SelectTabPage(tabPage);
        }

        private void SelectTabPage(TabPage tabPage)
        {
            // The new page is activated before the resize because GetComponentsInChildren skips
            // inactive objects, so its widgets are included when anchors are updated; the other
            // pages are hidden only afterwards.
            _tabPages[tabPage].SetActive(true);

            UpdateTabContainerHeight(tabPage, false);

            foreach (var page in _tabPages.Where(n => n.Key != tabPage))
            {
                page.Value.SetActive(false);
            }
        }

        public void OnCopyButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.OnCopyButtonClick();
        }

        public void OnPasteButtonClick()
        {
            _frontend.Proxy.Actions.RightPanel.OnPasteButtonClick();
        }

        public void OnNextButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnNextItemButtonClick();
        }

        public void OnPreviousButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnPreviousItemButtonClick();
        }

        /// <summary>
        /// The button's DeleteButtonBehavior enables it only while something can be deleted.
        /// </summary>
        public void OnDeleteSelectionButtonClick()
        {
            _frontend.Proxy.Actions.Misc.OnDeleteButtonClick();
        }

        private void UpdateTabContainerHeight(TabPage tabPage, bool skipAnimation)
        {
            float currentHeight = TabContainer.GetComponent<UIWidget>().height;
            float targetHeight = _tabPages[tabPage].GetComponent<UIWidget>().height;
            // Example: switching from a 400-high page to a 200-high one gives 2, so the tween
            // starts the now 200-high container at twice its y scale and it first looks 400 high;
            // a target height of zero gives an infinite or NaN ratio, not an exception.
            var fromY = currentHeight / targetHeight;

            TabContainer.GetComponent<UIWidget>().height = _tabPages[tabPage].GetComponent<UIWidget>().height;

            CopyPasteInterfaceAttachment.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;

            var childrens = TabContainer.GetComponentsInChildren<UIWidget>();

            foreach (var children in childrens)
            {
                children.UpdateAnchors();
            }

            // Awake passes true, so the first sizing to the Wall page is applied at once without
            // the tween.
            if (!skipAnimation)
            {
                var tween = TabContainer.GetComponent<TweenScale>();
                // The tween is reset before from.y is replaced, so PlayForward begins at the new
                // ratio even if the tween from an earlier switch was still running.
                tween.ResetToBeginning();
                tween.from.y = fromY;

                tween.PlayForward();
            }
        }

        #endregion
    }
}
