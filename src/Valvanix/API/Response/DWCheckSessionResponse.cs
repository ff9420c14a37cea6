/*
 * Turns an HTTP session-check reply into a result object. Transport failures map to a timeout or
 * generic error code chosen by the request state. A successful reply is parsed as JSON and counts
 * as success only when "active" is 1 and "errCode" is 0.
 */
using System;
using LitJson;
using SmartFoxClientAPI.Data;
using BestHTTP;

namespace Valvanix.API.Response
{
	public class DWCheckSessionResponse : DWBaseAPIResponse 
	{
		public override DWBaseAPIResponse Parse(HTTPRequest _req, HTTPResponse _res)
		{
			if (_res == null || !_res.IsSuccess) {
				switch (_req.State) {
				case HTTPRequestStates.ConnectionTimedOut:
				case HTTPRequestStates.TimedOut:
					ErrorMessage = "request_timeout";
					ErrorCode = DWErrorCode.HTTP_TIMEOUT;
					break;
				default:
					ErrorMessage = "Error_Connected_to_server";
					ErrorCode = DWErrorCode.HTTP_ERROR;
					break;
				}
			} else {
				string json = _res.DataAsText.Trim();
				JsonData jsonres = JsonMapper.ToObject(json);

				if (jsonres != null) {
					int active = jsonres.GetUnstableNumberInt32("active");
					int errCode = jsonres.GetUnstableNumberInt32("errCode");
					string message = jsonres.GetString("message");

					// Both fields must match, so a reply with active 1 and errCode 3 takes the
					// else branch. There ErrorCode keeps whatever value it already had, IsSuccess
					// is not set, and only the message is replaced.
					if (active == 1 && errCode == 0) {
						ErrorCode = DWErrorCode.SUCCESS;
						IsSuccess = true;
					} else {
						message = "Session_expired";
					}

					ErrorMessage = message;
				}
			}

			return this;
		}

		public override string Print ()
		{
			return string.Empty;
		}
	}
}
