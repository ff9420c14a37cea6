// Own reader of one table's JSON object (table list over HTTP or the web socket), read field by field by DWTableInfo.Parse.
using LitJson;
using SmartFoxClientAPI.Data;

namespace Valvanix.API.Response
{
    public class DWDataTableResponse
    {
        public JsonData Data { get; private set; }

        public DWDataTableResponse(JsonData data)
        {
            Data = data;
        }

        public int Int(string key)
        {
            return Data.GetUnstableNumberInt32(key);
        }

        public double Number(string key)
        {
            return Data.GetUnstableNumber(key);
        }

        public string Text(string key)
        {
            return Data.GetString(key);
        }

        public bool Flag(string key)
        {
            return Data.GetBoolean(key);
        }
    }
}
