using Sfs2X.Entities.Data;
using Xunit;

namespace Program.Tests
{
    // The project's own readers of server data (src/Sfs2X/Entities/Data/Extension.cs) over what the server sends.
    public class SmartFoxDataTests
    {
        [Fact]
        public void NumbersAreReadWhateverTypeTheServerSentThem()
        {
            SFSObject data = SFSObject.NewFromJsonData("{\"a\":7,\"b\":7.0,\"c\":\"7\",\"d\":5000000000,\"cards\":[101,214]}");
            Assert.Equal(7, data.GetUnstableNumberInt32("a"));
            Assert.Equal(7, data.GetUnstableNumberInt32("b"));
            Assert.Equal(7, data.GetUnstableNumberInt32("c"));
            Assert.Equal(5000000000L, data.GetUnstableNumberInt64("d"));
            Assert.Equal(0, data.GetUnstableNumberInt32("missing"));
            Assert.Equal(new[] { 101, 214 }, data.GetArrayInt32("cards"));
        }
    }
}
