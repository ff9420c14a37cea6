// Own answer of a tournament's details: its settings ('tourInfo') and its status ('status').
using BestHTTP;
using CodeLib.Controller.Lobby.Model.DWSocketDataModel;
using LitJson;
using Valvanix.API.Response;

namespace Valvanix.API
{
    public class DWTourInfoResponse : DWBaseAPIResponse
    {
        public JsonData Detail { get; private set; }
        public DWStatusTourModel Status { get; private set; }

        public override DWBaseAPIResponse Parse(HTTPRequest _req, HTTPResponse _res)
        {
            if (_res == null || !_res.IsSuccess)
            {
                bool timeout = _req.State == HTTPRequestStates.TimedOut || _req.State == HTTPRequestStates.ConnectionTimedOut;
                ErrorMessage = timeout ? "request_timeout" : "Error_Connected_to_server";
                ErrorCode = timeout ? DWErrorCode.HTTP_TIMEOUT : DWErrorCode.HTTP_ERROR;
                return this;
            }

            JsonData data = JsonMapper.ToObject(_res.DataAsText.Trim());
            if (data == null || !data.IsObject || !data.Contains("tourInfo") || !data.Contains("status"))
            {
                ErrorMessage = "please_try_Again";
                ErrorCode = DWErrorCode.GENERIC_ERROR;
                return this;
            }
            Detail = data["tourInfo"];
            Status = new DWStatusTourModel().Parse(data["status"]);
            MakeSuccess();
            return this;
        }
    }
}
