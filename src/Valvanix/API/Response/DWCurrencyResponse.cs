// Own answer of the currency check: balance, users online, jackpot and T-Coin ({"data":{...}}, as the balance check).
using BestHTTP;
using LitJson;
using SmartFoxClientAPI.Data;

namespace Valvanix.API.Response
{
    public class DWCurrencyResponse : DWBaseAPIResponse
    {
        public double Balance { get; set; }
        public int UserOnlineCount { get; set; }
        public double JackPot { get; set; }
        public double TCoin { get; set; }

        public override DWBaseAPIResponse Parse(HTTPRequest _req, HTTPResponse _res)
        {
            if (_res == null || !_res.IsSuccess)
            {
                bool timeout = _req.State == HTTPRequestStates.TimedOut || _req.State == HTTPRequestStates.ConnectionTimedOut;
                ErrorMessage = timeout ? "request_timeout" : "Error_Connected_to_server";
                ErrorCode = timeout ? DWErrorCode.HTTP_TIMEOUT : DWErrorCode.HTTP_ERROR;
                return this;
            }

            JsonData data = JsonMapper.ToObject(_res.DataAsText)["data"];
            Balance = data.GetUnstableNumber("balance");
            UserOnlineCount = data.GetUnstableNumberInt32("userOnline");
            JackPot = data.GetUnstableNumber("jackpot");
            TCoin = data.GetUnstableNumber("tcoin");

            MakeSuccess();
            return this;
        }
    }
}
