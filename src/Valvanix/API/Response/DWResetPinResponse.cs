/*
 * Interprets a PIN-reset HTTP reply. Failures set a timeout or generic error from the request
 * state and clear the flag. A successful reply counts only when its trimmed body is exactly
 * "success".
 */
using System;
using LitJson;
using SmartFoxClientAPI.Data;
using BestHTTP;

namespace Valvanix.API.Response
{
	public class DWResetPinResponse : DWBaseAPIResponse 
	{
		public bool IsResetPinSuccess = false;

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
				IsResetPinSuccess = false;
			} else {
				string strRes = _res.DataAsText.Trim();

				// The comparison is exact after trimming, so " success\n" passes. A body of
				// "Success" leaves IsResetPinSuccess false and ErrorCode unchanged.
				if(strRes == "success"){
					IsResetPinSuccess = true;
					ErrorCode = DWErrorCode.SUCCESS;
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
