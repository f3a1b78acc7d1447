using System;
using GalmeRel;
using Priteza.WP.Serialization;
using Priteza.WP.Shared;
using Priteza.WP.ViewModel;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;

namespace Priteza.Tests.ViewModel
{
    /// <summary>
    /// A UiProxy with no catalogs, settings kept in memory and a UI adapter that only takes views.
    /// </summary>
    internal static class ProxyFixture
    {
        public class MemoryConfiguration : IniPersistantConfigurationProviderBase
        {
            public MemoryConfiguration() : base(new IniFile()) { }

            protected override void Save() { }
        }

        /// <summary>A UI adapter that takes views and ignores everything else; other tests use it too.</summary>
        public class ViewsOnlyAdapter : IUiAdapter
        {
            public void SetCursor(Cursor cursor) { }
            public bool KeyPressed(Key key) { return false; }
            public Modifier GetKeyModifier() { return Modifier.None; }
            public IUiAdapter GetUiAdapter() { return this; }
            public void SetView(IView2D view) { }
            public void SetView3D(IView3D view3D) { }
            public void SetNavigationView(IView2D view) { }
            public void SetAdditionalView(IView2D view) { }
            public void GetAdditinalViewScreenshot(Float2 size, Action<ITexture> onDone) { }
        }

        public static UiProxy Create(IPersitentConfigurationProvider configuration = null)
        {
            return new UiProxy(new ViewsOnlyAdapter(), configuration ?? new MemoryConfiguration(),
                null, null, null, null, null, null, null, null, null, () => false);
        }

        /// <summary>
        /// The default room with its floor and navigation views, as the front end starts.
        /// </summary>
        public static UiProxy CreateWithRoom()
        {
            var proxy = Create();
            var size = new Float2(800, 600);
            proxy.UpdateViewSize(size, BoundingBoxN.FromPoints(new Float2(), size), new Float2(200, 200));
            proxy.Actions.Misc.CreateDefaultRoom();
            proxy.FrameEnd();
            return proxy;
        }
    }
}
