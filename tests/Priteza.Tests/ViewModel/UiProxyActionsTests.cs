using System;
using System.Collections.Generic;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using GalmeRel.Measurements;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.ViewModel;
using Xunit;

namespace Priteza.Tests.ViewModel
{
    public class UiProxyActionsTests
    {
        private readonly WeakEventHandle _handle = new WeakEventHandle();

        [Fact]
        public void ReenabledSidebrowserIsRefilledForTheActiveTab()
        {
            var proxy = ProxyFixture.CreateWithRoom();
            var tabs = new List<UiState.Tab>();
            var filled = new List<SidebrowserItem>();
            proxy.WeakEvents.LeftPanel.TabChangedEvent.Subscribe(_handle, t => tabs.Add(t));
            proxy.WeakEvents.Sidebrowser.FillSidebrowserItems.Subscribe(_handle, (series, items) => filled.AddRange(items));

            proxy.Actions.LeftPanel.OnRegionTabClick();
            filled.Clear();
            proxy.Actions.Sidebrowser.OnSidebrowserEnabled();

            Assert.Equal(new[] { UiState.Tab.Region }, tabs);
            Assert.Equal(2, filled.Count);
            Assert.All(filled, item => Assert.IsType<ToggleSidebrowserItem>(item));
        }

        [Fact]
        public void UndoIsOfferedOnlyWhileNoCreateToolIsActive()
        {
            var proxy = ProxyFixture.CreateWithRoom();
            var canUndo = new List<bool>();
            proxy.WeakEvents.TopStrip.UndoButtonStateChangedEvent.Subscribe(_handle, b => canUndo.Add(b));

            proxy.Actions.RightPanel.WallTab.WallHeightChanged(Distance.FromCM(260));
            proxy.FrameEnd();
            proxy.Actions.LeftPanel.OnRegionTabClick();
            proxy.Actions.RightPanel.RegionTab.OnDrawRectangularRegionClick();
            proxy.FrameEnd();

            Assert.Equal(new[] { true, false }, canUndo);
        }
    }
}
