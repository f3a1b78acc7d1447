using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Priteza.WP.Shared.WebProtocol;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class GarrorenTests
    {
        private static string WritePackage()
        {
            var path = Path.GetTempFileName();
            using (var writer = new GARROREN.Writer())
            {
                writer.AddFile("\\dir\\a.bin", new byte[] { 1, 2, 3 });
                writer.AddFile("b.txt", "Fliesen für das Bad");
                writer.Pack();
                writer.Write(path);
            }
            return path;
        }

        [Fact]
        public void ReaderReturnsWhatTheWriterPacked()
        {
            var path = WritePackage();
            Assert.True(GARROREN.Reader.IsValid(path));
            using (var reader = new GARROREN.Reader(path))
            {
                Assert.Equal(new[] { "dir/a.bin", "b.txt" }, reader.GetFileList());
                Assert.False(reader.FileExists("\\dir\\a.bin"));
                Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBinaryFile("dir/a.bin"));
                Assert.Equal("Fliesen für das Bad", reader.ReadFile("b.txt"));
            }
        }

        /// <summary>
        /// A stream that is slow to read, so a worker thread is still reading when the next read starts.
        /// </summary>
        private class SlowStream : MemoryStream
        {
            public SlowStream(byte[] bytes) : base(bytes)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                Thread.Sleep(20);
                return base.Read(buffer, offset, count);
            }
        }

        [Fact]
        public void ReadsStartedTogetherEachGetTheirOwnFile()
        {
            var path = Path.GetTempFileName();
            using (var writer = new GARROREN.Writer())
            {
                writer.AddFile("a.bin", Enumerable.Repeat((byte)1, 5000).ToArray());
                writer.AddFile("b.bin", Enumerable.Repeat((byte)2, 5000).ToArray());
                writer.Pack();
                writer.Write(path);
            }
            var coroutines = new List<IEnumerator>();
            var read = new Dictionary<string, byte[]>();
            using (var reader = new GARROREN.Reader(new SlowStream(File.ReadAllBytes(path)), e => { coroutines.Add(e); e.MoveNext(); }))
            {
                reader.ReadBinaryFile("a.bin", bytes => read["a"] = bytes);
                reader.ReadBinaryFile("b.bin", bytes => read["b"] = bytes);
                while (coroutines.Count > 0)
                {
                    coroutines.RemoveAll(e => !e.MoveNext());
                }
            }

            Assert.All(read["a"], b => Assert.Equal(1, b));
            Assert.All(read["b"], b => Assert.Equal(2, b));
        }

        [Fact]
        public void DamagedOrForeignFilesAreRejected()
        {
            var path = WritePackage();
            var bytes = File.ReadAllBytes(path);

            bytes[3] ^= 0xFF;
            File.WriteAllBytes(path, bytes);
            Assert.False(GARROREN.Reader.IsValid(path));

            bytes[3] ^= 0xFF;
            File.WriteAllBytes(path, bytes[..(bytes.Length - 1)]);
            Assert.True(GARROREN.Reader.IsValid(path));
            Assert.Throws<GARROREN.CorruptGARRORENFileException>(() => new GARROREN.Reader(path));

            // A fresh file: the failed Reader above leaves its stream open.
            path = Path.GetTempFileName();
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                zip.PutNextEntry(new ZipEntry("x"));
                zip.Write(bytes, 0, bytes.Length);
            }
            Assert.False(GARROREN.Reader.IsValid(path));
        }
    }
}
