/*
 * Drives an NGUI side panel from events raised by the frontend proxy. Awake subscribes handlers
 * that store the vendor and series lists with their titles, build one section per displayed
 * series, fill each section's grid with item cells, and mark the selected vendor or series.
 * Clicking the vendor or series name rebuilds a shared picker panel from the stored lists, and
 * picking an entry reports the choice back through the proxy actions. Cells must be filled only
 * after their series section exists, and their previews are downloaded one at a time. A second
 * component shows or hides the scroll buttons from the scroll view's position each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using System.Linq;
using UnityEngine;
using Priteza.WP.Shared.WebProtocol;

namespace FrontEnd.UnityGL.UI
{
    public class Sidebrowser : MonoBehaviour, IWeakEventHandleOwner
    {
        public GameObject VendorSelectionAvailableIndicator;
        public UIButton VendorSelectionAvailableButton;

        public GameObject ScrollView; 

        /// <summary>
        /// Must sit on the same GameObject; it supplies the prefabs, parent objects, picker panel
        /// and header heights used throughout.
        /// </summary>
        private SidebrowserHelper _sideBrowserHelper;

        /// <summary>
        /// Maps each displayed series node to its section object, whose
        /// SidebrowserSeriesPrefabHelper holds the grid that receives the item cells.
        /// </summary>
        private readonly Dictionary<ChildSidebrowserCategoryNode, GameObject> _displayedSeriesItemsCollection =
            new Dictionary<ChildSidebrowserCategoryNode, GameObject>();

        /// <summary>
        /// Picker entries exist only while the picker shows vendors;
        /// DestroyExistingVendorSeriesList empties this and the series map on every rebuild or
        /// close.
        /// </summary>
        private readonly Dictionary<RootSidebrowserCategoryNode, GameObject> _vendorItemsCollection =
            new Dictionary<RootSidebrowserCategoryNode, GameObject>();

        private readonly Dictionary<ChildSidebrowserCategoryNode, GameObject> _seriesItemsCollection =
            new Dictionary<ChildSidebrowserCategoryNode, GameObject>();

        /// <summary>
        /// Cells created for each series section, kept so a refill of one series can destroy just
        /// that series' old cells.
        /// </summary>
        private readonly Dictionary<ChildSidebrowserCategoryNode, GameObject[]> _sidebrowserItemsCollection =
            new Dictionary<ChildSidebrowserCategoryNode, GameObject[]>();

        private RootSidebrowserCategoryNode _selectedVendor;
        private ChildSidebrowserCategoryNode _selectedSeries;

        /// <summary>
        /// Latest lists received from the proxy, read when the picker opens and when the header
        /// height is chosen.
        /// </summary>
        private List<ChildSidebrowserCategoryNode> _series = new List<ChildSidebrowserCategoryNode>();
        private List<RootSidebrowserCategoryNode> _manufacturers = new List<RootSidebrowserCategoryNode>();

        public Transform DragNDropReparentTarget;

        public GameObject DropCollider;


        private UiHelper _helper;
        private Frontend _frontend;

        private string _vendorTitleText;
        private string _seriesTitleText;

        public GameObject SidebrowserLoadingPanel;

        public UILabel VendorName;
        public UILabel FixedSeriesName;

        public WeakEventHandle Handle { get; private set; }

        public void Awake()
        {
            this.Handle = new WeakEventHandle();

            // Resolves the frontend through the object named "UI Root", which must exist when this
            // component wakes.
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();
            _sideBrowserHelper = GetComponent<SidebrowserHelper>();

            // Everything below depends on the helper, so a missing helper fails loudly here
            // instead of later on a null reference.
            if (_sideBrowserHelper == null)
            {
                throw new InvalidOperationException("Helper not found!");
            }

            // Handle is assigned above, before any SubscribeTo call on this owner.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.FillSidebrowserItems, FillSidebrowserCollection);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.FillSidebrowserVendorList,
                FillSidebrowserVendorList);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.FillSidebrowserSeriesList,
                FillSidebrowserSeriesList);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.FillSidebrowserDisplayedSeriesList,
                FillSidebrowserDisplayedSeriesList);

            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.ShowSidebrowserLoading,
                OnShowSidebrowserLoading);
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.HideSidebrowserLoading,
                OnHideSidebrowserLoading);

            // Marks only entries currently built in the picker; with the picker closed the loop
            // does nothing, and only the stored vendor and label are updated.
            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.SetSelectedVendor, item =>
            {
                foreach (var vendor in _vendorItemsCollection)
                {
                    vendor.Value.GetComponent<SidebrowserManufacturerSeriesItemContainer>()
                        .SetSelection(ReferenceEquals(vendor.Key, item));
                }

                VendorName.text = item.Name;
                _selectedVendor = item;
            });

            this.SubscribeTo(_frontend.Proxy.WeakEvents.Sidebrowser.SetSelectedSeries, item =>
            {
                foreach (var series in _seriesItemsCollection)
                {
                    series.Value.GetComponent<SidebrowserManufacturerSeriesItemContainer>()
                        .SetSelection(ReferenceEquals(series.Key, item));
                }

                _selectedSeries = item;
            });
        }

        /// <summary>
        /// Shown and hidden purely on proxy events; nothing here times it out.
        /// </summary>
        private void OnShowSidebrowserLoading()
        {
            SidebrowserLoadingPanel.SetActive(true);
        }

        private void OnHideSidebrowserLoading()
        {
            SidebrowserLoadingPanel.SetActive(false);
        }

        /// <summary>
        /// Unity runs Awake before OnEnable for the same component, so _frontend is already set
        /// when the proxy is told the panel is enabled, which happens on every re-enable.
        /// </summary>
        public void OnEnable()
        {
            _frontend.Proxy.Actions.Sidebrowser.OnSidebrowserEnabled();
        }

        /// <summary>
        /// Rebuilds the picker from scratch with one entry per manufacturer sorted by name; with
        /// one or no manufacturers the picker is closed instead.
        /// </summary>
        public void OnVendorNameClick()
        {
            DestroyExistingVendorSeriesList();

            // A null list makes the lifted comparison false, so it falls through to closing the
            // panel.
            if (_manufacturers?.Count > 1)
            {
                foreach (var vendor in _manufacturers.OrderBy(t => t.Name))
                {
                    var sidebrowserVendorItemPrefab = _sideBrowserHelper.SidebrowserSeriesManufacturerItemPrefab;
                    var sidebrowserVendorItem = NGUITools.AddChild(
                        _sideBrowserHelper.SidebrowserSeriesManufacturerItemList, sidebrowserVendorItemPrefab);
                    sidebrowserVendorItem.AddComponent<UIDragScrollView>();

                    sidebrowserVendorItem.GetComponent<SidebrowserManufacturerSeriesItemContainer>()
                        .SetProperties(vendor, item => { _frontend.Proxy.Actions.Sidebrowser.OnManufacturerChanged(item); });

                    if (_selectedVendor != null)
                    {
                        sidebrowserVendorItem.GetComponent<SidebrowserManufacturerSeriesItemContainer>()
                            .SetSelection(ReferenceEquals(vendor, _selectedVendor));
                    }

                    _vendorItemsCollection.Add(vendor, sidebrowserVendorItem);
                }

                // The grid is laid out before the scroll view is reset so the reset uses the final
                // bounds.
                _sideBrowserHelper.SidebrowserSeriesManufacturerItemList.GetComponent<UIGrid>().Reposition();

                _sideBrowserHelper.ManufacturerSeriesPanel.SetActive(true);
                _sideBrowserHelper.ManufacturerSeriesTitleText.text = _vendorTitleText;

                // The drop collider is active only while the picker is open and is turned off
                // again on close.
                DropCollider.SetActive(true);

                _sideBrowserHelper.ManufacturerSeriesScrollView.ResetPosition();

                ViewChangeUI.Instance.VendorsSeriesListOpened();
            }
            else
            {
                OnManufacturerSeriesPanelCloseButtonClick();
            }
        }

        /// <summary>
        /// Same flow as the vendor picker, but entries come from _series and are stored in the
        /// series map.
        /// </summary>
        public void OnSeriesNameClick()
        {
            DestroyExistingVendorSeriesList();

            if (_series?.Count > 1)
            {
                foreach (var series in _series.OrderBy(t => t.Name))
                {
                    var seriesItemPrefab = _sideBrowserHelper.SidebrowserSeriesManufacturerItemPrefab;
                    var seriesItem = NGUITools.AddChild(
                        _sideBrowserHelper.SidebrowserSeriesManufacturerItemList, seriesItemPrefab);
                    seriesItem.AddComponent<UIDragScrollView>();

                    seriesItem.GetComponent<SidebrowserManufacturerSeriesItemContainer>().SetProperties(series,
                        item => { _frontend.Proxy.Actions.Sidebrowser.OnSeriesChanged(_selectedVendor, item); });

                    if (_selectedVendor != null)
                    {
                        seriesItem.GetComponent<SidebrowserManufacturerSeriesItemContainer>()
                            .SetSelection(ReferenceEquals(series, _selectedSeries));
                    }

                    _seriesItemsCollection.Add(series, seriesItem);
                }

                _sideBrowserHelper.SidebrowserSeriesManufacturerItemList.GetComponent<UIGrid>().Reposition();

                _sideBrowserHelper.ManufacturerSeriesPanel.SetActive(true);
                _sideBrowserHelper.ManufacturerSeriesTitleText.text = _seriesTitleText;

                DropCollider.SetActive(true);

                _sideBrowserHelper.ManufacturerSeriesScrollView.ResetPosition();

                ViewChangeUI.Instance.VendorsSeriesListOpened();
            }
            else
            {
                OnManufacturerSeriesPanelCloseButtonClick();
            }
        }

        /// <summary>
        /// Also reached from the name-click handlers when there is nothing to choose and from
        /// FillSidebrowserVendorList, so it must work when the picker is already closed.
        /// </summary>
        public void OnManufacturerSeriesPanelCloseButtonClick()
        {
            DestroyExistingVendorSeriesList();
            _sideBrowserHelper.ManufacturerSeriesPanel.SetActive(false);
            DropCollider.SetActive(false);

            ViewChangeUI.Instance.VendorsSeriesListClosed();
        }

        /// <summary>
        /// Both maps are cleared because vendor and series entries share the same parent list;
        /// leaving keys behind would make the next Add throw for the same node.
        /// </summary>
        private void DestroyExistingVendorSeriesList()
        {
            foreach (var item in _vendorItemsCollection)
            {
                NGUITools.Destroy(item.Value);
            }

            _vendorItemsCollection.Clear();

            foreach (var item in _seriesItemsCollection)
            {
                NGUITools.Destroy(item.Value);
            }

            _seriesItemsCollection.Clear();

            _sideBrowserHelper.ManufacturerSeriesScrollView.ResetPosition();
        }

        /// <summary>
        /// Requires that the series already has a section from FillSidebrowserDisplayedSeriesList;
        /// with non-null items an unknown series throws KeyNotFoundException at the section lookup.
        /// </summary>
        private void FillSidebrowserCollection(ChildSidebrowserCategoryNode series, SidebrowserItem[] items)
        {            
            // Refilling one series replaces only its own cells; other sections keep theirs.
            if (_sidebrowserItemsCollection.ContainsKey(series))
            {
                foreach (var item in _sidebrowserItemsCollection[series])
                {
                    NGUITools.Destroy(item);
                }

                _sidebrowserItemsCollection.Remove(series);
            }        

            var collection = new List<GameObject>();

            ScrollView.GetComponent<UIScrollView>().ResetPosition();

            // A null item array still records an empty cell array for the series, so a later
            // refill finds and removes the key.
            if (items != null)
            {
                var downloadingQueue = new Queue<GameObject>();

                var sidebrowser = _displayedSeriesItemsCollection[series].GetComponentInChildren<SidebrowserSeriesPrefabHelper>();
                var sidebrowserGrid = sidebrowser.Grid;

                // Items that are neither standard nor toggle items are skipped; the queue keeps
                // the input order of the cells that were created.
                foreach (var item in items)
                {
                    var standardItem = item as StandardSidebrowserItem;
                    if (standardItem != null)
                    {
                        var cellPrefab = _sideBrowserHelper.SidebrowserDefaultItemPrefab;
                        var cellItem = NGUITools.AddChild(sidebrowserGrid, cellPrefab);
                        cellItem.AddComponent<UIDragScrollView>();
                        cellItem.GetComponent<SidebrowserCollectionItemContainer>()
                            .SetProperties(standardItem, DropCollider);

                        // Dragged cells are reparented to the shared target while moving.
                        cellItem.GetComponent<UIDragDropItemReparent>().reparentTarget = DragNDropReparentTarget;

                        collection.Add(cellItem);
                        downloadingQueue.Enqueue(cellItem);
                    }

                    var toggleItem = item as ToggleSidebrowserItem;
                    if (toggleItem != null)
                    {
                        var cellPrefab = _sideBrowserHelper.SidebrowserToggleItemPrefab;
                        var cellItem = NGUITools.AddChild(sidebrowserGrid, cellPrefab);
                        cellItem.AddComponent<UIDragScrollView>();
                        cellItem.GetComponent<ToggleSidebrowserCollectionItemContainer>().SetProperties(toggleItem);
                        collection.Add(cellItem);
                        downloadingQueue.Enqueue(cellItem);
                    }
                }

                // The grid is repositioned before the table, because the table lays out sections
                // whose size depends on their grids.
                sidebrowserGrid.GetComponent<UIGrid>().Reposition();
                _sideBrowserHelper.Table.GetComponent<UITable>().Reposition();

                // Preview downloads start only after layout, one cell at a time.
                DownloadPreviewQueue(downloadingQueue);
            }

            _sidebrowserItemsCollection.Add(series, collection.ToArray());
        }

        /// <summary>
        /// Downloads previews sequentially: the first object is dequeued and its download is given
        /// a callback that recurses on the remaining queue. An empty queue makes FirstOrDefault
        /// return null and ends the chain.
        /// </summary>
        private static void DownloadPreviewQueue(Queue<GameObject> queue)
        {
            var firstItem = queue.FirstOrDefault();
            // Unity's overloaded comparison also treats a destroyed GameObject as null, so a cell
            // destroyed by a refill before its turn ends the chain without being dequeued.
            if (firstItem != null)
            {
                queue.Dequeue();
                var container = firstItem.GetComponent<SidebrowserCollectionItemContainer>();
                if (container != null)
                {
                    container.DownloadPreview(() => DownloadPreviewQueue(queue));
                }

                var toggleContainer = firstItem.GetComponent<ToggleSidebrowserCollectionItemContainer>();
                if (toggleContainer != null)
                {
                    toggleContainer.DownloadPreview(() => DownloadPreviewQueue(queue));
                }
            }
        }


        /// <summary>
        /// Tears down every section and every cell before building new sections, so cells of series
        /// that are no longer displayed cannot linger.
        /// </summary>
        private void FillSidebrowserDisplayedSeriesList(ChildSidebrowserCategoryNode[] items)
        {
            foreach (var collection in _sidebrowserItemsCollection)
            {
                foreach (var item in collection.Value)
                {
                    NGUITools.Destroy(item);
                }
            }

            foreach (var displayedItem in _displayedSeriesItemsCollection)
            {
                NGUITools.Destroy(displayedItem.Value);
            }

            _displayedSeriesItemsCollection.Clear();
            _sidebrowserItemsCollection.Clear();

            if (items != null)
            {
                // One series gets the untitled prefab and its name goes to FixedSeriesName; for
                // example three series use the titled prefab and each section label shows its own
                // name. An empty array builds no sections.
                var single = items.Length == 1;
                
                var sidebrowserSeriesPrefab = single ? _sideBrowserHelper.SidebrowserSeriesNoTitlePrefab : _sideBrowserHelper.SidebrowserSeriesPrefab;
                var sidebrowserSeriesItemsList = _sideBrowserHelper.Table;

                foreach (var item in items)
                {
                    var seriesItem = NGUITools.AddChild(
                        sidebrowserSeriesItemsList, sidebrowserSeriesPrefab);
                    seriesItem.AddComponent<UIDragScrollView>();

                    if (items.Length > 1)
                    {
                        seriesItem.GetComponentInChildren<SidebrowserSeriesPrefabHelper>().Title.GetComponent<UILabel>().text = item.Name;
                    }
                    else
                    {
                        FixedSeriesName.text = item.Name;
                    }

                    // A node repeated in the array makes Dictionary.Add throw ArgumentException.
                    _displayedSeriesItemsCollection.Add(item, seriesItem);
                }               
            }

            // The header depends on _series, so the series list should already be set when this
            // runs.
            UpdateSidebrowserHeader();
        }

        private void FillSidebrowserSeriesList(ChildSidebrowserCategoryNode[] series, string title)
        {
            // ToList stores a copy, so clearing or replacing _series never changes the caller's
            // array.
            _series = series.ToList();
            _seriesTitleText = title;
        }


        /// <summary>
        /// With more than one series the fixed series button is shown and the header's bottom
        /// anchor is pushed down by ExtendedHeaderHeight; otherwise it uses SmallHeaderHeight and
        /// the button is hidden.
        /// </summary>
        private void UpdateSidebrowserHeader()
        {
            if (_series.Count > 1)
            {
                _sideBrowserHelper.FixedSeriesButton.SetActive(true);
                _sideBrowserHelper.SidebrowserHeader.GetComponent<UIWidget>().bottomAnchor.absolute = -_sideBrowserHelper.ExtendedHeaderHeight;
            }
            else
            {
                _sideBrowserHelper.FixedSeriesButton.SetActive(false);
                _sideBrowserHelper.SidebrowserHeader.GetComponent<UIWidget>().bottomAnchor.absolute = -_sideBrowserHelper.SmallHeaderHeight;
            }
            // The anchor change takes effect over the following frames, so the scroll view is
            // reset through the anchor helper rather than immediately.
            UIAnchorHelper.Instance.UpdateAnchorsAcrossFrames(
                () => { 
            ScrollView.GetComponent<UIScrollView>().ResetPosition();
	            }, 0.3f);
        }

        /// <summary>
        /// Closes any open picker first, since its entries belong to the previous vendor list.
        /// </summary>
        private void FillSidebrowserVendorList(RootSidebrowserCategoryNode[] vendors, string title)
        {
            OnManufacturerSeriesPanelCloseButtonClick();

            _manufacturers = vendors.ToList();

            // Series from the old vendor list are dropped until a new series list arrives.
            _series.Clear();

            // The vendor picker is offered only when there is a real choice, matching the count
            // check in OnVendorNameClick.
            if (vendors.Length > 1)
            {
                VendorSelectionAvailableIndicator.SetActive(true);
                VendorSelectionAvailableButton.isEnabled = true;
            }
            else
            {
                VendorSelectionAvailableIndicator.SetActive(false);
                VendorSelectionAvailableButton.isEnabled = false;
            }

            _vendorTitleText = title;
        }

        /// <summary>
        /// Enables the object's TweenPosition, waits the tween delay plus three seconds, then sets
        /// the tween back to its start value and disables it.
        /// </summary>
        private IEnumerator DelayTweenOnObject(GameObject source)
        {
            if (!source.activeSelf)
            {
                yield break;
            }

            if (source == null)
            {
                yield break;
            }

            var tweener = source.GetComponent<TweenPosition>();
            var start = tweener.from;
            tweener.enabled = true;

            yield return new WaitForSeconds(tweener.delay + 3);

            // The object may be destroyed during the wait, so it is checked again before the
            // tweener is touched.
            if (source == null)
            {
                yield break;
            }

            tweener.value = start;
            source.GetComponent<TweenPosition>().enabled = false;
        }
    }

    /// <summary>
    /// Shows the up and down scroll buttons only when the sidebrowser scroll view can move and is
    /// not already at that end.
    /// </summary>
    public class SidebrowserScrollingUI : MonoBehaviour
    {
        private GameObject _scrollDownButton;
        private GameObject _scrollUpButton;
        private UIScrollView _scrollView;

        public GameObject ScrollDownButton;
        public GameObject ScrollUpButton;
        public UIScrollView SidebrowserScrollView;

        /// <summary>
        /// The public references are copied once here; assigning the public fields later has no
        /// effect on the buttons or scroll view used.
        /// </summary>
        public void Awake()
        {
            _scrollUpButton = ScrollUpButton;
            _scrollDownButton = ScrollDownButton;
            _scrollView = SidebrowserScrollView;
        }

        /// <summary>
        /// Runs each frame with a tolerance of 0.02: a value of 0.015 counts as 0 and shows only
        /// the down button, 0.99 counts as 1 and shows only the up button, anything between shows
        /// both.
        /// </summary>
        public void Update()
        {
            if (_scrollView.shouldMoveVertically)
            {
                var scrollValue = _scrollView.GetVerticalScrollingValue();

                if (GalmeRel.MathHelper.EpsilonEquals(scrollValue, 0f, 0.02f))
                {
                    _scrollUpButton.SetActive(false);
                    _scrollDownButton.SetActive(true);
                }
                else if (GalmeRel.MathHelper.EpsilonEquals(scrollValue, 1f, 0.02f))
                {
                    _scrollUpButton.SetActive(true);
                    _scrollDownButton.SetActive(false);
                }
                else
                {
                    _scrollUpButton.SetActive(true);
                    _scrollDownButton.SetActive(true);
                }
            }
            else
            {
                _scrollUpButton.SetActive(false);
                _scrollDownButton.SetActive(false);
            }
        }

        /// <summary>
        /// Both buttons scroll by the same amount of 1.2, up with a positive value and down with a
        /// negative one.
        /// </summary>
        public void OnScrollUpButtonClick()
        {
            _scrollView.Scroll(1.2f);
        }

        public void OnScrollDownButtonClick()
        {
            _scrollView.Scroll(-1.2f);
        }
    }
}
