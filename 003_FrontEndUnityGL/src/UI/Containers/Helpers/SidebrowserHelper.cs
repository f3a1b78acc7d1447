/*
 * Groups inspector-set references for the side browser: header, fixed series button, series panel,
 * title, scroll view, item list, table and several item prefabs. It has no logic; other code reads
 * these fields.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    public class SidebrowserHelper : MonoBehaviour
    {
        /// <summary>
        /// Header heights for the small and extended states, 32 and 64 by default.
        /// </summary>
        public int SmallHeaderHeight = 32;
        public int ExtendedHeaderHeight = 64;

        public GameObject SidebrowserHeader;
        public GameObject FixedSeriesButton;
        public GameObject ManufacturerSeriesPanel;
        public UILabel ManufacturerSeriesTitleText;
        public UIScrollView ManufacturerSeriesScrollView;
        public GameObject SidebrowserSeriesManufacturerItemPrefab;
        public GameObject SidebrowserSeriesManufacturerItemList;
        public GameObject SidebrowserSeriesPrefab;
        public GameObject SidebrowserSeriesNoTitlePrefab;
        public GameObject SidebrowserDefaultItemPrefab;
        public GameObject SidebrowserToggleItemPrefab;

        public GameObject Table;
    }
}
