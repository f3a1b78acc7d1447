using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GalmeRel;
using GalmeRel.Measurements;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Priteza.Geom2D.Shapes;
using Priteza.Tests.ViewModel;
using Priteza.WP;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel.Sani;
using Priteza.WP.DataModel.Tiles;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Presentation.PdfOutput;
using Priteza.WP.Resources;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Views;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Output;
using Xunit;

namespace Priteza.Tests.Presentation
{
    public class PdfRoomOutputTests
    {
        // A 1x1 PNG for every preview picture.
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private class Picture : ITexture
        {
            public Float2 Size { get { return new Float2(1, 1); } }
            public Stream GetPngTexture() { return new MemoryStream(Png); }
        }

        /// <summary>Every texture is already there when asked for.</summary>
        private class Loaded : IResourceDownloader<ITexture>
        {
            public bool IsCompleted { get { return true; } }
            public ITexture Result { get { return new Picture(); } }
            object IResourceDownloader.Result { get { return Result; } }
            public void Start(Action onCompleted, Action<Exception> onError) { onCompleted(); }
            public void DestroyNativeResource(object resource) { }
            public void Cancel() { }
        }

        private class Fetcher : IResourceFetcher
        {
            public IResourceDownloader<ITexture> FetchTexture(TextureIdentifier identifier) { return new Loaded(); }
            public IResourceDownloader<ITexture> FetchTexture(PreviewIdentifier identifier) { return new Loaded(); }
            public IResourceDownloader<IGeometry> FetchGeometry(GeometryIdentifier identifier) { throw new NotSupportedException(); }
            public IResourceDownloader<Material> FetchMaterial<T>(T identifier) where T : MaterialIdentifier<T> { throw new NotSupportedException(); }
            public IResourceDownloader<RootSidebrowserCategoryNode[]> FetchManufacturers(SidebrowserRootNodeItemListIdentifier identifier) { throw new NotSupportedException(); }
            public IResourceDownloader<ChildSidebrowserCategoryNode[]> FetchSeries(SidebrowserChildNodeItemListIdentifier identifier) { throw new NotSupportedException(); }
            public IResourceDownloader<ICatalogItem[]> FetchItemList(SidebrowserItemListIdentifier identifier) { throw new NotSupportedException(); }
            public IResourceDownloader<SaniMuralingData> FetchMuralingData(SaniMuralingIdentifier identifier) { throw new NotSupportedException(); }
        }

        private class Catalog : ITileCatalogService
        {
            public bool DatabasesAvailable { get { return true; } }
            public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone) { }
            public void GetChildNodesList(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone) { }
            public void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone) { }
            public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone) { }
        }

        [Fact]
        public void PdfHoldsThePlanThenTheTileAndObjectRows()
        {
            var room = RoomsMaker.MakeRectangleCm(300, 200);
            var updates = new UpdatesManager();
            var commands = new CommandsManager(updates);
            var tile = new Tile(new Tile.TileMetadata("t1", "Ivory", "", "b1", "Acme", "s1", "Nordic", "T-300",
                1, "floor", "12 EUR", PriceUnits.Piece, "30x30"), Distance.FromMM(300), Distance.FromMM(300));
            // 1000 x 500 with 300 tiles centred on the start point (0, 0): four columns by three
            // rows, two of them whole.
            var region = new TiledSurfaceRegion(new Area(0, 0, 1000, 500), new AffineTransform(),
                new SimpleTilingSchema(tile, Distance.Zero, Distance.Zero));
            commands.Do(new CreateRegionCommand(region, room.Floor.Face, true));
            commands.Do(new CreateRoomObjectCommand(room, new BoxObjectPositionInfo(), Basin(600)));
            commands.Commit();

            var framework = new Framework(commands, updates, new Fetcher(), null) { Room = room };
            var output = new PdfRoomOutput(new Catalog(), framework.ResourceDownloadManager, room, 210, 297, new PlanView(framework, new ProxyFixture.ViewsOnlyAdapter()), null);
            output.EnqueueRoomPlan();
            output.EnqueuePartList();
            MemoryStream written = null;
            output.Compile(s => written = s);

            var text = PdfText(written.ToArray());
            // The plan page first (floor area, wall lengths in cm), then the tile table with its
            // amount in pieces, then the object table.
            var plan = text.IndexOf("6 m²\n200\n300\n200\n300\n");
            var tiles = text.IndexOf("1\nAcme\nNordic\nfloor\nT-300\n30x30\nAll: 12 Whole: 2 Cut: 10\n12\npc\n12\nEUR\nTotal price\n12 €\n");
            var objects = text.IndexOf("1\nBasin\nCeramo\nCeramo\n");
            Assert.True(plan >= 0 && plan < tiles && tiles < objects, text);
            Assert.Contains("B-600\n600 x 450 x 200\n1\n99\nEUR\nTotal price\n99 €\n", text);
        }

        [Fact]
        public void PdfIsWrittenWhenTheLastObjectRowFillsThePage()
        {
            var room = RoomsMaker.MakeRectangleCm(300, 200);
            var updates = new UpdatesManager();
            var commands = new CommandsManager(updates);
            // 28 objects and the total row fill the A4 page (841 points high): the header and 29
            // rows of 25 leave no room for another within the 40 top and bottom borders.
            for (var i = 0; i < 28; i++)
                commands.Do(new CreateRoomObjectCommand(room, new BoxObjectPositionInfo(), Basin(600)));
            commands.Commit();

            var framework = new Framework(commands, updates, new Fetcher(), null) { Room = room };
            var output = new PdfRoomOutput(new Catalog(), framework.ResourceDownloadManager, room, 210, 297, new PlanView(framework, new ProxyFixture.ViewsOnlyAdapter()), null);
            output.EnqueuePartList();
            MemoryStream written = null;
            output.Compile(s => written = s);

            Assert.NotNull(written);
            Assert.Contains("28\nBasin\nCeramo\nCeramo\n", PdfText(written.ToArray()));
        }

        [Fact]
        public void WallPlanTakesAnObjectSpanningTwoObjectsOfOneDimensionRow()
        {
            var room = RoomsMaker.MakeRectangleCm(300, 200);
            var updates = new UpdatesManager();
            var commands = new CommandsManager(updates);
            // Two 600 wide objects side by side share the first row above the wall; a 1600 wide one
            // over both of them starts the second.
            foreach (var (x, width) in new[] { (500f, 600f), (1500f, 600f), (1000f, 1600f) })
            {
                var position = new BoxObjectPositionInfo { Location = new Distance3(Distance.FromMM(x), Distance.FromMM(300), Distance.FromMM(850)) };
                commands.Do(new CreateRoomObjectCommand(room, position, Basin(width)));
            }
            commands.Commit();
            updates.InvalidateRoom();
            updates.UpdateConnectorsAndRaiseEvents(room);

            var framework = new Framework(commands, updates, new Fetcher(), null) { Room = room };
            var wallView = new WallMultiView(framework, new ProxyFixture.ViewsOnlyAdapter(), new ItemsTableHelper());
            // The wide object's width, in cm, is dimensioned in its own row.
            Assert.Contains(wallView.AllShapes.Select(shape => shape.Shape).OfType<Text>(), text => text.TheText == "160");
        }

        /// <summary>
        /// A basin of the given width in mm, 450 deep and 200 high, hung at 850.
        /// </summary>
        private static RoomObjectData Basin(float width) =>
            new RoomObjectData(new Distance3(Distance.FromMM(width), Distance.FromMM(450), Distance.FromMM(200)),
                new Punkt[0], Distance.FromMM(850), 0, true, false,
                new RoomObjectData.SaniMetadata("o1", "g1", "Basin", new MultilingualContainer<string>("White basin"),
                    "b2", "Ceramo", "s2", "Line", "sink", "B-600", "99 EUR"));

        /// <summary>
        /// The strings shown on the pages, one a line: their glyph codes turned back into characters
        /// through the fonts' ToUnicode maps (Regular and Bold number their glyphs alike).
        /// </summary>
        private static string PdfText(byte[] pdf)
        {
            var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            var text = new StringBuilder();
            foreach (var page in document.Pages)
            {
                var glyphs = new Dictionary<int, char>();
                var fonts = page.Resources.Elements.GetDictionary("/Font");
                foreach (var name in fonts.Elements.Keys)
                {
                    var map = fonts.Elements.GetDictionary(name).Elements.GetDictionary("/ToUnicode").Stream.ToString();
                    foreach (Match m in Regex.Matches(map, "<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>"))
                    {
                        int from = Convert.ToInt32(m.Groups[1].Value, 16), to = Convert.ToInt32(m.Groups[2].Value, 16);
                        for (var g = from; g <= to; g++) glyphs[g] = (char) (Convert.ToInt32(m.Groups[3].Value, 16) + g - from);
                    }
                }
                foreach (var op in ContentReader.ReadContent(page).OfType<COperator>().Where(o => o.OpCode.Name == "Tj"))
                {
                    var codes = ((CString) op.Operands[0]).Value;
                    for (var i = 0; i + 1 < codes.Length; i += 2) text.Append(glyphs[codes[i] * 256 + codes[i + 1]]);
                    text.Append('\n');
                }
            }
            return text.ToString();
        }
    }
}
