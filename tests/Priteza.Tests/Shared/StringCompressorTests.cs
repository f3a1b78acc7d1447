using Priteza.WP.Shared.WebProtocol;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class StringCompressorTests
    {
        [Fact]
        public void DecompressUndoesCompress()
        {
            var text = "{\"name\":\"Ümlaut ☂\"}" + new string('a', 5000);
            var packed = StringCompressor.Compress(text);

            Assert.True(packed.Length < text.Length);
            Assert.Equal(text, StringCompressor.Decompress(packed));
        }
    }
}
