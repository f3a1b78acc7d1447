/*
 * Packs named byte blobs into one container file and reads them back by name. Writer collects
 * entries in memory, and Pack writes them to a temporary file as a header followed by every blob
 * in the same order. The header holds the format string, the entry count, then name, offset and
 * length per entry. Write copies that temporary file out. Reader parses the header once into a
 * name-to-(offset, length) map, then serves reads by seeking into the stream, either synchronously
 * under a lock on the stream or on a worker thread stepped through an enumerator handed to an
 * injected starter. String entries pass through StringCompressor on both sides.
 */
namespace Priteza.WP.Shared.WebProtocol
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Alpha;

    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;

    public static class GARROREN
    {
        #region Constants and Fields

        /// <summary>
        /// Marker written first by Pack and compared by IsValid and ReadHeader; files carrying any
        /// other value are rejected, so changing it makes existing files unreadable.
        /// </summary>
        private static readonly string _garrorenFormatVersion = "53c5b05d-ed5d-41ff-93cc-3df99c9271cc";

        #endregion

        #region Public classes

        /// <summary>
        /// Call order: AddFile and RemoveFile build the entry set, Pack lays it out in a temporary
        /// file, Write copies that file to its destination, and Dispose closes and deletes the
        /// temporary file. A second Pack on an open writer first closes and deletes the previous
        /// temporary file through Dispose.
        /// </summary>
        public class Writer : IDisposable
        {
            #region Constants and Fields

            /// <summary>
            /// Entries keyed by normalized path; the dictionary's enumeration order decides both
            /// header order and blob order in Pack.
            /// </summary>
            private readonly Dictionary<string, byte[]> _data;

            /// <summary>
            /// Stream over the temporary file holding the last Pack result; it stays null until
            /// Pack runs, and Write depends on it.
            /// </summary>
            private FileStream _garrorenStream;

            private string _temporaryFilePath;

            #endregion

            #region Constructors and Destructors

            public Writer()
            {
                this._data = new Dictionary<string, byte[]>();
            }

            #endregion

            #region Other methods

            /// <summary>
            /// Acts only once Pack has opened the temporary file; the collected entries in _data
            /// are left as they are.
            /// </summary>
            public void Dispose()
            {
                if (this._garrorenStream != null)
                {
                    this._garrorenStream.Flush();
                    this._garrorenStream.Close();
                    this._garrorenStream.Dispose();
                    File.Delete(this._temporaryFilePath);
                }
            }

            /// <summary>
            /// The duplicate check uses the raw path, but the stored key is normalized, so "a" and
            /// then "\a" both pass the check and the second Add throws from the dictionary.
            /// </summary>
            public void AddFile(string filePath, byte[] data)
            {
                if (this._data.ContainsKey(filePath))
                {
                    throw new InvalidOperationException("File already exists in GARROREN!");
                }

                // Keys are stored without leading backslashes and with forward slashes, so
                // \dir\a.bin becomes dir/a.bin; Reader lookups must use that form.
                this._data.Add(filePath.TrimStart('\\').Replace("\\", "/"), data);
            }


            public void AddFile(string filePath, Stream data)
            {
                this.AddFile(filePath, CopyStreamForOutput(data));
            }

            public void AddFile(string filePath, string data)
            {
                // Stores StringCompressor output, so Reader.ReadFile gets the text back while
                // ReadBinaryFile returns the compressed bytes.
                this.AddFile(filePath, StringCompressor.Compress(data));
            }

            public void RemoveFile(string filePath)
            {
                if (!this._data.ContainsKey(filePath))
                {
                    throw new InvalidOperationException("File does not exist in GARROREN!");
                }

                this._data.Remove(filePath);
            }

            /// <summary>
            /// Each header entry records the absolute offset of its blob, and blobs follow the
            /// header back to back. The temporary stream stays open afterwards for Write.
            /// </summary>
            public void Pack()
            {
                if (this._garrorenStream != null)
                {
                    this.Dispose();
                }

                // File.Delete does not throw for a missing file, so this also covers the case
                // where Dispose above already removed it.
                if (!string.IsNullOrEmpty(this._temporaryFilePath))
                {
                    File.Delete(this._temporaryFilePath);
                }

                // GetTempFileName creates an empty file, which OpenOrCreate then opens for both
                // reading and writing.
                this._temporaryFilePath = Path.GetTempFileName();
                this._garrorenStream = File.Open(this._temporaryFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                // A first pass writes a throwaway header into memory. Its length equals the real
                // header's length and marks where the first blob starts.
                long startOfData;
                {
                    using (var storageMemoryStream = new MemoryStream())
                    {
                        using (var storageBinaryWriter = new BinaryWriter(storageMemoryStream))
                        {
                            storageBinaryWriter.Write(_garrorenFormatVersion);
                            storageBinaryWriter.Write(this._data.Count);
                            // The placeholders are typed long and int so BinaryWriter emits 8 and
                            // 4 bytes, matching the real offset and Length writes; their values
                            // never reach the output.
                            const long offset = ushort.MaxValue;
                            const int length = ushort.MaxValue;
                            foreach (var data in this._data)
                            {
                                // BinaryWriter prefixes each string with its encoded length, so
                                // the same key takes the same byte count in both passes.
                                storageBinaryWriter.Write(data.Key);
                                storageBinaryWriter.Write(offset);
                                storageBinaryWriter.Write(length);
                            }

                            storageBinaryWriter.Flush();
                            // Read after Flush so every buffered byte of the header is counted.
                            startOfData = storageMemoryStream.Length;
                        }
                    }
                }

                // Left undisposed, since disposing a BinaryWriter closes the temporary stream that
                // Write reads later.
                var binaryWriter = new BinaryWriter(this._garrorenStream);

                // With a 60-byte header and blobs of 10 and 20 bytes, the entries record offsets
                // 60 and 70, and the blobs occupy bytes 60-69 and 70-89.
                long currentOffset = startOfData;
                binaryWriter.Write(_garrorenFormatVersion);
                binaryWriter.Write(this._data.Count);
                foreach (var data in this._data)
                {
                    binaryWriter.Write(data.Key);
                    binaryWriter.Write(currentOffset);
                    binaryWriter.Write(data.Value.Length);
                    currentOffset += data.Value.Length;
                }

                // Enumerates the unchanged dictionary in the same order as the header loop, and
                // Write(byte[]) adds no length prefix, so each blob lands exactly at its recorded
                // offset.
                foreach (var data in this._data)
                {
                    binaryWriter.Write(data.Value);
                }

                this._garrorenStream.Flush();
            }

            /// <summary>
            /// Needs Pack first, because the temporary stream is created there; it rewinds that
            /// stream and copies every byte into the target file.
            /// </summary>
            public void Write(string file)
            {
                this._garrorenStream.Position = 0;
                var fileStream = File.OpenWrite(file);
                CopyStream(this._garrorenStream, fileStream);
                fileStream.Flush();
                fileStream.Close();
            }

            /// <summary>
            /// Copies in 32 KB blocks until Read returns 0 at the end of the input.
            /// </summary>
            private static void CopyStream(Stream input, Stream output)
            {
                var buffer = new byte[32768];
                int count;
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, count);
                }
            }

            /// <summary>
            /// Rewinds the input and copies all of it, so the stream must be seekable and its
            /// earlier position is ignored; the input is not closed.
            /// </summary>
            private static byte[] CopyStreamForOutput(Stream inputStream)
            {
                var memoryStream = new MemoryStream();

                inputStream.Position = 0L;

                StreamUtils.Copy(inputStream, memoryStream, new byte[4096]);

                return memoryStream.ToArray();
            }

            #endregion
        }

        /// <summary>
        /// Every constructor parses the header at once, so a bad stream fails construction rather
        /// than the first read.
        /// </summary>
        public class Reader : IDisposable
        {
            /// <summary>
            /// Maps each entry name to its absolute offset (Item1) and byte length (Item2), both
            /// checked against the stream length on load.
            /// </summary>
            private readonly Dictionary<string, Alpha.Tuple<long, int>> _dataMap = new Dictionary<string, Alpha.Tuple<long, int>>();

            /// <summary>
            /// Receives the enumerator of each async read and must advance it repeatedly; when
            /// null, the callback overloads of ReadBinaryFile and ReadFile throw.
            /// </summary>
            private readonly Action<IEnumerator> _asyncStarter;

            /// <summary>
            /// True only for the path constructors, which open the file themselves; Dispose closes
            /// the stream only then and leaves caller streams open.
            /// </summary>
            private readonly bool _isStreamOwner;

            /// <summary>
            /// Shared by every read and used as the lock object, so seeks and reads from different
            /// threads do not interleave.
            /// </summary>
            private readonly Stream _garrorenStream;

            public Reader(string filePath, Action<IEnumerator> asyncStarter)
            {
                this._asyncStarter = asyncStarter;

                // A FileStream from File.OpenRead is seekable, so this path needs no CanSeek
                // check.
                this._garrorenStream = File.OpenRead(filePath);
                this._isStreamOwner = true;

                this.ReadHeader();
            }

            public Reader(string filePath) : this(filePath, null)
            {
            }

            public Reader(Stream inputStream, Action<IEnumerator> asyncStarter)
            {
                this._asyncStarter = asyncStarter;

                // Reads seek to absolute offsets, which a forward-only stream cannot serve.
                if (!inputStream.CanSeek)
                {
                    throw new InvalidOperationException("GARROREN reader requires a seekable steam!");
                }

                this._garrorenStream = inputStream;
                this._isStreamOwner = false;

                this.ReadHeader();
            }

            public Reader(Stream inputStream) : this(inputStream, null)
            {
            }

            public void Dispose()
            {
                if (this._isStreamOwner)
                {
                    this._garrorenStream.Flush();
                    this._garrorenStream.Close();
                    this._garrorenStream.Dispose();
                }
            }

            /// <summary>
            /// Checks only the leading format string without parsing entries; a ZIP file is
            /// rejected before that, and any read error, such as on an empty file, gives false.
            /// </summary>
            public static bool IsValid(string filePath)
            {
                using (var zfs = File.OpenRead(filePath))
                {
                    if (ZipFile.IsZipFile(zfs))
                    {
                        return false;
                    }

                    try
                    {
                        // Rewinds so the format string is read from the first byte, whatever
                        // position IsZipFile left.
                        zfs.Position = 0L;
                        var br = new BinaryReader(zfs);
                        var str = br.ReadString();
                        if (str != _garrorenFormatVersion)
                        {
                            return false;
                        }
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Any failure while reading, including a wrong format string, ends as
            /// CorruptGARRORENFileException because the catch rewraps it.
            /// </summary>
            private void ReadHeader()
            {
                // Starts at byte 0 even when a caller's stream was positioned elsewhere.
                this._garrorenStream.Position = 0L;

                // Not disposed, since disposing a BinaryReader would close the stream that later
                // reads use.
                var reader = new BinaryReader(this._garrorenStream);
                try
                {
                    string readFormat = reader.ReadString();
                    if (readFormat != _garrorenFormatVersion)
                    {
                        throw new UnsupportedFormatException();
                    }

                    long streamLength = this._garrorenStream.Length;
                    int mapCount = reader.ReadInt32();
                    for (int i = 0; i < mapCount; i++)
                    {
                        string name = reader.ReadString();
                        long offset = reader.ReadInt64();
                        int length = reader.ReadInt32();
                        // Written as offset > streamLength - length to avoid overflow; every entry
                        // must lie wholly inside the stream.
                        if (offset < 0L || length < 0 || offset > streamLength - length)
                        {
                            throw new CorruptGARRORENFileException();
                        }

                        // A repeated name makes Add throw, which the catch turns into
                        // CorruptGARRORENFileException.
                        this._dataMap.Add(name, new Alpha.Tuple<long, int>(offset, length));
                    }
                }
                catch
                {
                    throw new CorruptGARRORENFileException();
                }
            }

            /// <summary>
            /// Names must match exactly, including case and the slash form that Writer stored.
            /// </summary>
            public bool FileExists(string file)
            {
                return this._dataMap.ContainsKey(file);
            }

            public string[] GetFileList()
            {
                // Returns a copy of the names, so the array is independent of the map.
                return this._dataMap.Keys.ToArray();
            }

            /// <summary>
            /// Blocking read that allocates exactly the recorded length, then seeks and reads under
            /// the stream lock so other reads cannot move the position in between.
            /// </summary>
            public byte[] ReadBinaryFile(string file)
            {
                if (!this._dataMap.ContainsKey(file))
                {
                    throw new InvalidOperationException("File does not exist in GARROREN!");
                }

                var tempMap = this._dataMap[file];

                var tempBuffer = new byte[tempMap.Item2];

                lock (this._garrorenStream)
                {
                    this._garrorenStream.Seek(tempMap.Item1, SeekOrigin.Begin);

                    this._garrorenStream.Read(tempBuffer, 0, tempMap.Item2);
                }

                return tempBuffer;
            }

            /// <summary>
            /// Throws at once without an async starter. A missing file throws only when the starter
            /// first advances the enumerator, because an iterator body runs lazily.
            /// </summary>
            public void ReadBinaryFile(string file, Action<byte[]> onDone)
            {
                if (this._asyncStarter == null)
                {
                    throw new InvalidOperationException(
                        "GARROREN created without async starter. Async operations will not work");
                }

                this._asyncStarter(this.ReadBinaryFileAsyncImpl(file, onDone));
            }

            /// <summary>
            /// On its first step it sets up the buffer and a worker thread, then yields null on
            /// each step while the thread lives. Finally it hands the filled buffer to onDone.
            /// </summary>
            private IEnumerator ReadBinaryFileAsyncImpl(string file, Action<byte[]> onDone)
            {
                if (!this._dataMap.ContainsKey(file))
                {
                    throw new InvalidOperationException("File " + file + " does not exist in GARROREN!");
                }

                var tempMap = this._dataMap[file];

                var buf = new byte[tempMap.Item2];

                // A 10000-byte entry gives 2 full chunks of 4096 and a last chunk of 1808 bytes.
                // An entry of 4096 bytes or fewer gives one read of its whole length, which is 0
                // bytes for an empty entry.
                var chunkSize = 4096;

                int fullChunksCount, lastChunkSize;
                if (chunkSize < tempMap.Item2)
                {
                    fullChunksCount = (int)Math.Floor((double)tempMap.Item2 / chunkSize);
                    lastChunkSize = tempMap.Item2 - (fullChunksCount * chunkSize);
                }
                else
                {
                    fullChunksCount = 0;
                    lastChunkSize = tempMap.Item2;
                }

                // The worker seeks and reads under the stream's lock, so reads started before it
                // ends wait for it instead of moving the position under it.
                Action work = () =>
                {
                    lock (this._garrorenStream)
                    {
                        this._garrorenStream.Seek(tempMap.Item1, SeekOrigin.Begin);

                        for (int i = 0; i < fullChunksCount; i++)
                        {
                            this._garrorenStream.Read(buf, i * chunkSize, chunkSize);
                        }

                        this._garrorenStream.Read(buf, fullChunksCount * chunkSize, lastChunkSize);
                    }
                };

                // Completion is detected by polling IsAlive on each enumerator step rather than by
                // joining the thread.
                var thread = new Thread(work.Invoke) { Priority = ThreadPriority.AboveNormal };
                thread.Start();

                while (thread.IsAlive)
                {
                    yield return null;
                }

                // Runs on whichever thread advanced the enumerator, not on the worker.
                onDone(buf);
            }

            /// <summary>
            /// Suits entries added as strings only, since it decompresses whatever ReadBinaryFile
            /// returns.
            /// </summary>
            public string ReadFile(string file)
            {
                return StringCompressor.Decompress(this.ReadBinaryFile(file));
            }

            /// <summary>
            /// Decompression happens inside the completion callback, so it runs on the thread that
            /// advances the enumerator.
            /// </summary>
            public void ReadFile(string file, Action<string> onDone)
            {
                this.ReadBinaryFile(
                    file, 
                    (bytes) =>
                        {
                            onDone(StringCompressor.Decompress(bytes));
                        });
            }
        }

        #endregion

        #region Exceptions

        public class UnsupportedFormatException : Exception
        {
            public UnsupportedFormatException()
            {
            }
        }

        public class CorruptGARRORENFileException : Exception
        {
            public CorruptGARRORENFileException()
            {
            }
        }
        #endregion
    }

}
