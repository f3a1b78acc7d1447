using System.Linq;
using Newtonsoft.Json.Linq;
using Priteza.WP.Serialization;
using Priteza.WP.Serialization.Migration.Migrators;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Xunit;

namespace Priteza.Tests.Core
{
    public class MigrationTests
    {
        // The 1.0 layout: a compressed JSON string with format_id inside, walls without faces, no
        // floor or murals beyond blocks, and bindings that still name BlockBindingChild.
        private const string OldDocument = @"{
            'format_id': '{996A329A-1A17-4251-9037-C33B5390ABCF}',
            'author': 'me', 'guid': '{11111111-2222-3333-4444-555555555555}', 'name': 'old bath',
            'room': {
                'wall-height': '2500 mm',
                'walls': { '0': { 'thickness': '100 mm' }, '1': { 'thickness': '120 mm' } },
                'wall-knots': [
                    { 'order': 1, 'wallId': 0, 'isEndKnot': false, 'location': { 'x': '0 mm', 'y': '0 mm' } },
                    { 'order': 2, 'previousWallId': 0, 'nextWallId': 1, 'location': { 'x': '3000 mm', 'y': '0 mm' } },
                    { 'order': 1, 'wallId': 1, 'isEndKnot': true, 'location': { 'x': '3000 mm', 'y': '2000 mm' } } ],
                'blocks': [ { 'id': 2, 'name': 'Box', 'orderNumber': '7', 'position': {
                    'location': { 'x': '500 mm', 'y': '500 mm', 'z': '0 mm' }, 'rotation': '0',
                    'scale': { 'x': '400 mm', 'y': '400 mm', 'z': '900 mm' } } } ],
                'apertures': [], 'roomObjects': [],
                'bindings': [ { 'child': { 'type': 'Priteza.WP.Shared.DataModel.Bindings.BlockBindingChild' } } ]
            } }";

        [Fact]
        public void OldestFormatOpensThroughAllMigrators()
        {
            var data = StringCompressor.Compress(JObject.Parse(OldDocument).ToString());

            var opened = new DocumentDeserializer().DeserializeDocument(data);

            Assert.Equal("old bath", opened.DocumentName);
            Assert.Equal(2500f, opened.Room.WallHeight.ToMM(), 2);
            var walls = opened.Room.Walls.OrderBy(t => t.Thickness.ToMM()).ToArray();
            Assert.Equal(new[] { 3000f, 2000f }, walls.Select(t => t.StartKnot.Location.DistanceTo(t.EndKnot.Location).ToMM()));
            Assert.Same(walls[0].EndKnot, walls[1].StartKnot);
            Assert.All(walls, t => Assert.NotNull(t.FrontFace));
            Assert.NotNull(opened.Room.Floor.Face);
            // V100_V110 renames every block; V110_V200 gives it four side faces; the block binding
            // becomes a mural binding there and V200_V210 drops it.
            var block = Assert.IsType<Block>(Assert.Single(opened.Room.Murals));
            Assert.Equal("Block", block.Metadata.Name);
            Assert.Equal("3", block.Metadata.OrderNumber);
            Assert.Equal(4, block.Faces.Count);
            Assert.Empty(opened.Room.Bindings);
        }

        [Fact]
        public void MultilingualTextLastInItsObjectIsConvertedWhole()
        {
            var migrator = new V200_V210();
            var room = JObject.Parse(@"{ 'room': { 'apertures': [], 'bindings': [],
                'roomObjects': [ { 'Data': { 'Metadata': { 'Name': 'English^^Bath: white|German^^Bad' } } } ] } }");

            var migrated = migrator.Migrate(MigrationHelper.RecreateSaveFile(room, migrator.InputDocumentGuid));

            var name = MigrationHelper.ReadRoomJSON(migrated.Content, migrator.OutputDocumentGuid)["room"]["roomObjects"][0]["Data"]["Metadata"]["Name"];
            Assert.Equal("[{\"l\":\"English\",\"v\":\"Bath: white\"},{\"l\":\"German\",\"v\":\"Bad\"}]", name.ToObject<string>());
        }
    }
}
