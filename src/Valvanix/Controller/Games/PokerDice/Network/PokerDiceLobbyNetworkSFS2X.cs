/*
 * Joins a poker dice table over a SmartFox 2X connection and moves the client from the lobby scene
 * to the game scene. SuperJoinYield sends a join request by table id and then polls once per
 * frame, while OnExtensionResponse handles the server reply and sets the shared _joiningTable and
 * _joinTableOk flags that end the loop. Event handlers are attached and detached in matching pairs
 * through the base class hooks.
 */
using com.kleberswf.lib.core;
using DG.Tweening;
using Valvanix.API.Response;
using SmartFox;
using SmartFox.V2X;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Ralnerex.UI;
using System.Collections;
using UnityEngine;

namespace Valvanix.Controller.Games.PokerDice.Network {
    public class PokerDiceLobbyNetworkSFS2X : DWLobbyNetworkControllerBase {
        public PokerDiceLobbyNetworkSFS2X() : base(null,SFSInterface.SFS2X) {
        }

        #region Event Handler

        protected override void SubscribeEvents(SmartfoxConnector connector) {
            connector.On2XExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
        }
        protected override void UnSubscribeEvents(SmartfoxConnector connector) {
            connector.On2XExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
        }

        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId) {
            // Replies that arrive while the controller is not valid are dropped, which leaves the
            // joining flag set until the poll loop times out.
            if (IsValid == false) return;
            var custom = cmd;
            switch (custom) {
                case "joinRoomByTableId": {
                    var code = data.GetUnstableNumberInt32("errorCode");
                    var message = data.GetUtfString("errorMessage");
                    _joiningTable = false;
                    // An error code of zero is the only success value; any other code ends the
                    // wait as a failure and shows the server message as a localized error dialog.
                    _joinTableOk = code == 0;
                    if (code != 0) {
                        UIManage.HideLoading();
                        UIManage.HideInlineLoading();
                        UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(message), UIMessageDialogActionStyle.Ok, null, null, "General");
                    }

                    break;
                }
            }
        }
        #endregion
        #region Public Method
        public override bool IsValidTable(DWListTableResponse.DWTableInfo model) {
            return model != null;
        }
        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId) {
            // The deadline is measured in fixed time, so a _timeOut of 10 at fixedTime 5 gives up
            // after fixedTime 15.
            var timeToBreak = Time.fixedTime + _timeOut;

            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", tableId)));
            _joiningTable = true;
            _joinTableOk = false;

            DW.Log($"SuperJoinYield:::::host={host}, port={port}, zone={zone}, userName={userName}, tableId={tableId}");
            // Waits both for the connector to finish joining and for the reply handler to clear
            // _joiningTable, checking for connection loss, login loss and the deadline on each
            // frame.
            while (Connector.IsJoining || _joiningTable) {
                if (Connector.Debug)
                    DW.Error($"Joining room ...");
                if (!Connector.IsConnected) {
                    _failedConnection();
                    yield break;
                }

                if (!Connector.IsLoggedIn) {
                    _notLoggedIn();
                    yield break;
                }

                if (Time.fixedTime > timeToBreak) {
                    _failedConnection();
                    yield break;
                }

                yield return null;
            }

            // On a rejected join the handler has already hidden the loading UI and shown the
            // error, so this path just stops.
            if (!_joinTableOk) {
                yield break;
            }

            // The game scene is fully loaded before switching to it, and the lobby is unloaded
            // only after the move, so a scene is always active.
            yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_poker_dice", true);

            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            Singleton<DWSceneManager>.Instance.MoveToScene("scene_poker_dice");
            Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");
            _joinRoomSuccess();
        }
        #endregion
    }
}
