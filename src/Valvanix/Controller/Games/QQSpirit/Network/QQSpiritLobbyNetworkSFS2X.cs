/*
 * Lobby-side network controller that joins a table of this game over SmartFox 2X. SuperJoinYield
 * sends a joinRoomByTableId request and then polls once per frame. Polling stops when the response
 * handler clears the joining flag, the connection or login drops, or the timeout passes. On
 * success it loads the game scene, moves to it, unloads the lobby and reports success. When the
 * response carries a nonzero errorCode, the handler hides the loading indicators and shows a
 * localized error instead.
 */
using System.Collections;
using System.Linq;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using DG.Tweening;
using static Frameworks.Casino.DominoCard;
using com.kleberswf.lib.core;
using Valvanix.API.Response;
using SmartFox;
using SmartFox.V2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Ralnerex.UI;
using UnityEngine;
using Sfs2X.Entities;

namespace Valvanix.Controller.Games.QQSpirit.Network
{
	public class QQSpiritLobbyNetworkSFS2X : DWLobbyNetworkControllerBase
	{
		public QQSpiritLobbyNetworkSFS2X() : base(null, SFSInterface.SFS2X) { }

		protected override void SubscribeEvents(SmartfoxConnector connector)
		{
			connector.On2XExtensionResponse += OnExtensionResponse;
			connector.OnConnectionLost += OnConnectionLost;
		}

		protected override void UnSubscribeEvents(SmartfoxConnector connector)
		{
			connector.On2XExtensionResponse -= OnExtensionResponse;
			connector.OnConnectionLost -= OnConnectionLost;
		}

		#region Handler
		protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
		{
			if (!IsValid) return;
			switch (cmd)
			{
				case "joinRoomByTableId":
				{
					int errorCode = data.GetUnstableNumberInt32("errorCode");
					string errorMessage = data.GetUtfString("errorMessage");
					// Clearing _joiningTable releases the polling loop in SuperJoinYield, and
					// _joinTableOk tells that loop whether to go on to load the scene.
					_joiningTable = false;
					_joinTableOk = errorCode == 0;
					if (errorCode != 0)
					{
						UIManage.HideLoading();
						UIManage.HideInlineLoading();
						// The server's errorMessage is used as a localization key, not shown
						// as-is.
						UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(errorMessage));
					}
					break;
				}
			}
		}


		#endregion

		#region interface

		public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
		{
			return model != null;
		}

		public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
		{
			// Sets the deadline as the current fixed time plus _timeOut. For example, with
			// _timeOut 10 and fixedTime 5, the join fails once fixedTime passes 15.
			float timeToBreak = Time.fixedTime + _timeOut;
			UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
			Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", tableId)));
			_joiningTable = true;
			_joinTableOk = false;
			DW.Log($"SuperJoinYield:::::host={host}, port={port}, zone={zone}, userName={userName}, tableId={tableId}");
			// Keeps waiting while either the connector is still joining or this table request has
			// had no response.
			while (Connector.IsJoining || _joiningTable)
			{
				if (Connector.Debug) DW.Error("Joining room ...");
				if (!Connector.IsConnected)
				{
					_failedConnection();
					yield break;
				}
				if (!Connector.IsLoggedIn)
				{
					_notLoggedIn();
					yield break;
				}

				if (Time.fixedTime > timeToBreak)
				{
					_failedConnection();
					yield break;
				}
				yield return null;
			}
			// A rejected join has already shown its error dialog from the response handler, so the
			// coroutine just stops here.
			if (!_joinTableOk)
			{
				yield break;
			}

			// The game scene finishes loading before it is activated and the lobby is unloaded,
			// and success is reported only after that.
			yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_qq_spirit", true);
			UIManage.HideInlineLoading();
			UIManage.IsLoadingModelVisible = false;
			Singleton<DWSceneManager>.Instance.MoveToScene("scene_qq_spirit");
			Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");

			_joinRoomSuccess();
		}
		#endregion
	}
}
