using System;
using System.IO;
using System.Linq;
using GalmeRel.Measurements;
using ICSharpCode.SharpZipLib.Zip;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Utils.Encryption;
using Xunit;

namespace Priteza.Tests.Core
{
    public class DocumentSerializationTests
    {
        private static byte[] Save(Document document)
        {
            var output = new MemoryStream();
            DocumentSerializer.SerializeDocument(document, output);
            return output.ToArray();
        }

        [Fact]
        public void SavedDocumentIsEncryptedAndOpensWithItsRoom()
        {
            var room = RoomsMaker.MakeCShapeRoom();
            room.WallHeight = Distance.FromCM(275);
            var document = new Document { DocumentName = "bath", AuthorName = "me", Room = room };

            var data = Save(document);
            Assert.False(ZipFile.IsZipFile(new MemoryStream(data)));

            var opened = new DocumentDeserializer().DeserializeDocument(data);

            Assert.Equal("bath", opened.DocumentName);
            Assert.Equal(document.DocumentGuid, opened.DocumentGuid);
            Assert.Equal(275f, opened.Room.WallHeight.ToCM(), 3);
            Assert.Equal(3, opened.Room.Walls.Count);
            var start = opened.Room.Walls.Select(t => t.StartKnot.Location.ToMM()).OrderBy(t => t.X).ThenBy(t => t.Y).First();
            Assert.Equal(1000f, start.X, 2);
            Assert.Equal(1000f, start.Y, 2);
        }

        [Fact]
        public void PlainZipStillOpensAndForeignDataIsRejected()
        {
            var document = new Document { DocumentName = "plain", Room = RoomsMaker.MakeCShapeRoom() };
            var plainZip = new SaveEncryption().Decrypt(new MemoryStream(Save(document)));
            Assert.True(ZipFile.IsZipFile(new MemoryStream(plainZip)));

            var opened = new DocumentDeserializer().DeserializeDocument(plainZip);
            Assert.Equal("plain", opened.DocumentName);
            Assert.Equal(3, opened.Room.Walls.Count);

            Assert.ThrowsAny<Exception>(() => ImageEncryption.Decrypt(new byte[] { 1, 2, 3, 4, 5 }));
        }
    }
}
