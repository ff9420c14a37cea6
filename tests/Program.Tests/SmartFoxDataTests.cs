using System.Globalization;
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

        // the server writes a decimal with a dot, whatever the device's own separator
        [Fact]
        public void ADotDecimalIsReadAsSuchOnADeviceThatWritesDecimalsWithAComma()
        {
            CultureInfo device = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(2.5, SFSObject.NewFromJsonData("{\"s\":\"2.5\"}").GetUnstableNumber("s"));
                LitJson.JsonData json = LitJson.JsonMapper.ToObject("{\"s\":\"2.5\",\"n\":2.5}");
                Assert.Equal(2.5, SmartFoxClientAPI.Data.SmartFoxDataExtension1X.GetUnstableNumber(json, "s"));
                Assert.Equal(2.5, SmartFoxClientAPI.Data.SmartFoxDataExtension1X.GetUnstableNumber(json, "n"));
            }
            finally
            {
                CultureInfo.CurrentCulture = device;
            }
        }
    }
}
