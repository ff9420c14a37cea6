/*
 * Joins a Ceme table over the SmartFox 2.x protocol. Instead of joining rooms by name,
 * SuperJoinYield sends a joinRoomByTableId extension request with the table id and polls each
 * frame until the server's reply arrives. OnExtensionResponse handles that reply: it clears
 * _joiningTable, records success from the error code and shows a localized error dialog on
 * failure. On success the Ceme scene replaces the lobby scene and success is reported; a lost
 * connection, lost login or the timeout ends the wait early.
 */
using System.Collections;
using com.kleberswf.lib.core;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using Ralnerex.UI;
using UnityEngine;

namespace Valvanix.Controller.Games.Ceme.Network
{
    public class CemeLobbyNetworkSFS2X : DWLobbyNetworkControllerBase
    {
        public CemeLobbyNetworkSFS2X() : base(null, SFSInterface.SFS2X)
        {
        }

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

        protected void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            if (!IsValid)
                return;

            //
            // Extension Messages
            //
            switch (cmd)
            {
                // Only joinRoomByTableId is handled; every other command falls through the switch
                // and is ignored.
                case "joinRoomByTableId":
                    // Check success status, then further handlers are up to each game
                    var errorCode = data.GetUnstableNumberInt32("errorCode");
                    var errorMessage = data.GetUtfString("errorMessage");

                    _joiningTable = false;
                    // Error code 0 means success; any other value ends SuperJoinYield's wait with
                    // _joinTableOk false, so the coroutine stops without loading the scene.
                    _joinTableOk = errorCode == 0;

                    if (errorCode != 0)
                    {
                        UIManage.HideLoading();
                        UIManage.HideInlineLoading();
                        
                        UIManage.ShowMessageDialog(
                            "Error",
                            DWLocalizationManager.GetString(errorMessage),
                            UIMessageDialogActionStyle.Ok
                        );
                    }

                    break;
            }
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            // Unlike the 1.x controller there is no model-name check: any non-null table outside
            // the "ceme" zone is accepted.
            return model != null && model.ConnectionInfo.Zone != "ceme";
        }
        
        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName,
            string token, int tableId)
        {
            // host, port, zone, userName and token are only logged below; the join itself uses
            // tableId on the already open connection.
            var timeToBreak = Time.fixedTime + _timeOut;

            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
            
            // jika auto join room di server sfs harus di awali dari client request dengan mengirimkan event
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", new SFSObject().Append("tableId", tableId)));

            // The loop waits until the joinRoomByTableId reply clears _joiningTable, or until the
            // connection, login or timeout checks end it.
            _joiningTable = true;
            _joinTableOk = false;
            DW.Log($"SuperJoinYield:::::host={host}, port={port}, zone={zone}, userName={userName}, tableId={tableId}");
            while (Connector.IsJoining || _joiningTable)
            {
                if (Connector.Debug) DW.Error($"Joining room ...");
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

            // A rejected join stops here; the error dialog was already shown by
            // OnExtensionResponse.
            if (!_joinTableOk)
            {
                yield break;
            }

            // The Ceme scene is loaded and made current before the lobby scene is unloaded, and
            // success is reported only after both.
            yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_ceme_new", true); //NOTE: DOMINOBOARD LOAD SCENE
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            Singleton<DWSceneManager>.Instance.MoveToScene("scene_ceme_new"); //NOTE: DOMINOBOARD LOAD SCENE
            Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");

            _joinRoomSuccess();
        }
    }
}
