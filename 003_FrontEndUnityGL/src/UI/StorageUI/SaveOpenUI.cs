/*
 * Hosts the save and open dialogs, building one tab button per pluggable page for whichever mode
 * is opened. InitSaveUI and InitOpenUI retitle the window, remember the callback for the close
 * button and run InitUIImpl. InitUIImpl initializes every page with that callback, this object's
 * GenericParameters and the shared FileBrowser before it activates the first page. A tab click
 * shows only its page and checks only its button. OnEnable and OnDisable switch the full-screen
 * blocker, and OnDisable also destroys the tab buttons and deactivates every page of both lists so
 * the next Init starts fresh.
 */
using System.Collections.Generic;
using System.Linq;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using Priteza.WP.ViewModel;

namespace FrontEnd.UnityGL.UI.StorageUI
{
    public class SaveOpenUI : MonoBehaviour
    {
        public UILocalize StorageUITitle;
        public FileBrowserUI FileBrowser;
        public GameObject TabButtonPrefab;
        public UIGrid TabButtonsGrid;

        public List<GameObject> SaveUIPluggablePages;

        public List<GameObject> OpenUIPluggablePages;

        private List<GameObject> _activeButtons;
        private StorageCallbackBase _activeCallback;

        public void InitSaveUI(StorageCallbackBase callbackParams)
        {
            StorageUITitle.key = "UI_SAVE_TITLE";
            // Turning the UILocalize off and on again makes it apply the new key right away.
            StorageUITitle.enabled = false;
            StorageUITitle.enabled = true;
            _activeCallback = callbackParams;
            InitUIImpl(SaveUIPluggablePages, callbackParams);
        }

        public void InitOpenUI(StorageCallbackBase callbackParams)
        {
            StorageUITitle.key = "UI_LOAD_TITLE";
            StorageUITitle.enabled = false;
            StorageUITitle.enabled = true;
            _activeCallback = callbackParams;
            InitUIImpl(OpenUIPluggablePages, callbackParams);
        }

        private void InitUIImpl(List<GameObject> pagesList, StorageCallbackBase callbackParams)
        {
            // A fresh button list per Init; the buttons of the previous opening are destroyed in
            // OnDisable.
            _activeButtons = new List<GameObject>();
            foreach (var page in pagesList)
            {
                // Each page object must carry an IStoragePage component, which supplies the tab
                // icon, the tab label and the Initialize hook.
                IStoragePage pagePlugin = page.GetComponent<IStoragePage>();
                GameObject tabButton = NGUITools.AddChild(TabButtonsGrid.gameObject, TabButtonPrefab);
                tabButton.GetComponent<StorageTabButton>().SetSprite(pagePlugin.PageIconSpriteName);
                tabButton.GetComponent<StorageTabButton>().SetButtonText(pagePlugin.PageName);
                // Pages are initialized here before any of them is activated, so their OnEnable
                // handlers find the callback and GenericParameters already set.
                pagePlugin.Initialize(callbackParams, GetComponent<GenericParameters>(), FileBrowser);

                // The page is copied into a local so each button's click delegate keeps its own
                // page.
                var currentPage = page;
                tabButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
                                                                                 {
                                                                                     // Shows the clicked page and hides every other page
                                                                                     // in the same list, then checks only the clicked
                                                                                     // button.
                                                                                     TabButtonClick(pagesList,
                                                                                        currentPage);
                                                                                     TabButtonClick(tabButton);
                                                                                 }));
                _activeButtons.Add(tabButton);
            }

            // Lays out the newly added tab buttons in the grid.
            TabButtonsGrid.Reposition();

            // With an empty page list nothing is activated and no button is checked.
            var firstPage = pagesList.FirstOrDefault();
            if (firstPage != null)
            {
                firstPage.SetActive(true);
            }
            var firstButton = _activeButtons.FirstOrDefault();
            if (firstButton != null)
            {
                firstButton.GetComponent<ToggleButton>().IsChecked = true;
            }
        }

        void OnDisable()
        {
            // Destroys the buttons created by the last Init and deactivates the pages of both
            // modes, not only the ones shown.
            foreach (var button in _activeButtons)
            {
                NGUITools.Destroy(button);
            }
            foreach (var page in SaveUIPluggablePages.Concat(OpenUIPluggablePages))
            {
                page.SetActive(false);
            }
            UiHelper.Instance.FullScreenBlockerEnabled = false;
        }

        void OnEnable()
        {
            // Blocks input behind the dialog while it is open; OnDisable turns this off again.
            UiHelper.Instance.FullScreenBlockerEnabled = true;
        }

        void TabButtonClick(List<GameObject> pageList, GameObject page)
        {
            foreach (var gameObject in pageList)
            {
                // Exactly the page passed in ends up active; every other page in the list is
                // deactivated.
                gameObject.SetActive(gameObject == page);
            }
        }

        void TabButtonClick(GameObject clickedButton)
        {
            foreach (var button in _activeButtons)
            {
                // Checks only the clicked button and unchecks the rest.
                button.GetComponent<ToggleButton>().IsChecked = button == clickedButton;
            }
        }

        public void OnRetryButtonClick()
        {
            // Hides the shared error panel that the pages also receive through Initialize.
            GetComponent<GenericParameters>().ErrorPanelObject.SetActive(false);
        }

        public void OnCloseButtonClick()
        {
            // Cancels through the callback passed to the most recent InitSaveUI or InitOpenUI.
            _activeCallback.CancelCallback();
        }
    }
}
