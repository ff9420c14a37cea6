/*
 * Joins a Domino Keliling table over SmartFox 2X from the lobby and then switches to the game
 * scene. SuperJoinYield sends a joinRoomByTableId request and polls once per frame.
 * OnExtensionResponse receives the server's answer, clears the shared _joiningTable flag and sets
 * _joinTableOk, which ends that poll. On success the game scene is loaded and the lobby scene
 * unloaded; on a server error the response handler shows a localized dialog instead.
 */
using SmartFox;
using System.Collections;
using Sfs2X.Entities;
using com.kleberswf.lib.core;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using Ralnerex.UI;
using SmartFox.V2X;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace Valvanix.Controller.Games.DominoKeliling.Network
{
	public class DominoKelilingLobbyNetworkSFS2X : DWLobbyNetworkControllerBase
	{
		public DominoKelilingLobbyNetworkSFS2X() : base(null, SFSInterface.SFS2X)
		{
		}

		protected override void SubscribeEvents(SmartfoxConnector connector)
		{
			connector.On2XExtensionResponse += new OnSFS2XExtensionResponseDelegate(this.OnExtensionResponse);
			connector.OnConnectionLost += new OnConnectionLostDelegate(base.OnConnectionLost);
		}

		protected override void UnSubscribeEvents(SmartfoxConnector connector)
		{
			// Removal works because a new delegate with the same target and method compares equal
			// to the one added in SubscribeEvents.
			connector.On2XExtensionResponse -= new OnSFS2XExtensionResponseDelegate(this.OnExtensionResponse);
			connector.OnConnectionLost -= new OnConnectionLostDelegate(base.OnConnectionLost);
		}

		protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
		{
			if (!this.IsValid)
			{
				return;
			}
			if (!(cmd == "joinRoomByTableId"))
			{
				return;
			}
			// An errorCode of 0 means success; any other value marks the join as failed.
			int errorCode = data.GetUnstableNumberInt32("errorCode");
			string errorMessage = data.GetUtfString("errorMessage");
			this._joiningTable = false;
			this._joinTableOk = errorCode == 0;
			if (errorCode != 0)
			{
				UIManage.HideLoading();
				UIManage.HideInlineLoading();
				string @string = DWLocalizationManager.GetString(errorMessage);
				UIManage.ShowMessageDialog("Error", @string, UIMessageDialogActionStyle.Ok, null, null, "General");
			}
		}

		public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
		{
			return model != null && model is DWListTableResponse.DWDominoKelilingTableInfo;
		}

		public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
		{
			// Deadline in fixed time; with _timeOut 10 and fixedTime 100 the wait gives up once
			// fixedTime passes 110.
			float timeToBreak = Time.fixedTime + this._timeOut;
			UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
			this.Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", tableId)));
			this._joiningTable = true;
			this._joinTableOk = false;
			// The token is replaced by *** in the log line.
			DW.Log(string.Format("SuperJoinYield:::::host={0}, port={1}, zone={2}, userName={3}, token={4}, tableId={5}", new object[]
			{
				host,
				port,
				zone,
				userName,
				"***",
				tableId
			}));
			// Waits until the connector has finished joining and the response handler has cleared
			// _joiningTable; a lost connection, a lost login or a passed deadline each end the
			// coroutine through a failure callback.
			while (this.Connector.IsJoining || this._joiningTable)
			{
				if (this.Connector.Debug)
				{
					DW.Error(string.Format("Joining room ...", new object[0]));
				}
				if (!this.Connector.IsConnected)
				{
					this._failedConnection();
					yield break;
				}
				if (!this.Connector.IsLoggedIn)
				{
					this._notLoggedIn();
					yield break;
				}
				if (Time.fixedTime > timeToBreak)
				{
					this._failedConnection();
					yield break;
				}
				yield return null;
			}
			// A rejected join stops here without loading or unloading any scene.
			if (!this._joinTableOk)
			{
				yield break;
			}

			yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_domino_keliling", true);
			UIManage.HideInlineLoading();
			UIManage.IsLoadingModelVisible = false;
			Singleton<DWSceneManager>.Instance.MoveToScene("scene_domino_keliling");
			Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");
			this._joinRoomSuccess();
			yield break;
		}
	}
}
