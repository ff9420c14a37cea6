/*
 * Lobby network controller that joins a Chinese poker table over SmartFox 2X and then switches
 * scenes. SuperJoinYield sends a joinRoomByTableId request and polls each frame until the
 * connector stops joining and OnExtensionResponse clears _joiningTable. The response sets
 * _joinTableOk from the error code and shows a localized error dialog on failure. Only after a
 * successful reply does the coroutine load scene_chinese, move to it and unload the lobby scene.
 */
using System.Collections;
using Valvanix.API;
using Valvanix.API.Response;
using Valvanix.Controller.Games.Chinese.View;
using Valvanix.Controller.Lobby;
using DG.Tweening;
using com.kleberswf.lib.core;
using Valvanix.Manager;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Chinese.Network {

    public class ChineseLobbyNetworkSFS2X : DWLobbyNetworkControllerBase {
        public ChineseLobbyNetworkSFS2X() : base(null, SFSInterface.SFS2X) {

        }
        protected override void SubscribeEvents(SmartFox.SmartfoxConnector connector) {
            connector.On2XExtensionResponse += this.OnExtensionResponse;
            connector.OnConnectionLost += this.OnConnectionLost;
        }
        protected override void UnSubscribeEvents(SmartFox.SmartfoxConnector connector) {
            connector.On2XExtensionResponse -= this.OnExtensionResponse;
            connector.OnConnectionLost -= this.OnConnectionLost;
        }

        /// <summary>
        /// Does nothing unless IsValid holds, and ignores every command except joinRoomByTableId.
        /// </summary>
        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId) {
            if (!IsValid) return;
            switch (cmd) {
                case "joinRoomByTableId":
                    int errorCode = (int)data.GetUnstableNumberInt32("errorCode");
                    string errorMessage = data.GetUtfString("errorMessage");
					_joiningTable = false;
					// These flags hand the result to SuperJoinYield. Clearing _joiningTable ends
					// its wait loop, and _joinTableOk decides whether it goes on to load the
					// scene.
					_joinTableOk = errorCode == 0;
					if (errorCode != 0) {
                        UIManage.HideLoading();
                        UIManage.HideInlineLoading();
                        UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(errorMessage), UIMessageDialogActionStyle.Ok, null, null, "General");
                    }
                break;
            }
        }

        /// <summary>
        /// Any non-null table entry counts as valid.
        /// </summary>
        public override bool IsValidTable(DWListTableResponse.DWTableInfo model) {
			return model != null;
		}

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId) {
			// The deadline is measured in Time.fixedTime, so the wait ends once _timeOut seconds
			// of fixed time have passed.
			float timeToBreak = Time.fixedTime + _timeOut;
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",
				SmartFoxDataExtension.Append(new SFSObject(), "tableId", tableId)));
			// Both flags are reset on every call, so the result of an earlier join attempt cannot
			// carry over.
			_joiningTable = true;
			_joinTableOk = false;
			DW.Log ($"SuperJoinYield:::::host={host}, port={port}, zone={zone}, userName={userName}, tableId={tableId}");
			// Waits one frame per pass. A lost connection, a lost login or the deadline ends the
			// coroutine early through the base handlers.
			while (Connector.IsJoining || _joiningTable) {
				if (Connector.Debug) DW.Error ($"Joining room ...");
				if (!Connector.IsConnected) {
					_failedConnection ();
					yield break;
				}
				if (!Connector.IsLoggedIn) {
					_notLoggedIn ();
					yield break;
				}
				if (Time.fixedTime > timeToBreak) {
					_failedConnection();
					yield break;
				}
				yield return null;
			}
            // A failed reply has already hidden the loading UI and shown its dialog in
            // OnExtensionResponse, so this only stops.
            if (!_joinTableOk) {
                yield break;
            }
            // Waits for the asynchronous load to finish before hiding the loading indicator and
            // switching to the table scene.
            yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_chinese", true);
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            Singleton<DWSceneManager>.Instance.MoveToScene("scene_chinese");
            Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");

            _joinRoomSuccess();
        }
    }
}
