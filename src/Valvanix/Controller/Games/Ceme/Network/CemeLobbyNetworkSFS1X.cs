/*
 * Joins a Ceme table over a SmartFoxServer 1.x connection in two steps: first a fixed lobby room,
 * then the table's own room, after which the lobby scene is swapped for the game scene.
 * SuperJoinYield is a coroutine that polls the connector once per frame. OnJoinRoom sets
 * _joiningTable and _joinTableOk, and the coroutine's second wait loop reads both. Ping sends two
 * extension requests only while the connection is settled. Handlers are attached and detached in
 * matching pairs, and extension responses are only logged.
 */
using Valvanix.Manager;
using static Frameworks.Casino.DominoCard;
using System;
using System.Collections;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;
using LitJson;
using SmartFox;
using SmartFox.V1X;
using SmartFoxClientAPI.Data;
using Ralnerex.UI;
using UnityEngine;

namespace Valvanix.Controller.Games.Ceme.Network
{
    public class CemeLobbyNetworkSFS1X : DWLobbyNetworkControllerBase
    {
        // extension name on server side
        public string extensionName = "bandarbet";

        // room name on Ceme lobby side. No need to change value
        private string lobbyName = "Bandar room";

        public CemeLobbyNetworkSFS1X() : base(null, SFSInterface.SFS1X)
        {
        }

        /// <summary>
        /// Prefers TableNameAsKey when it is non-empty and otherwise uses TableName. For example,
        /// an empty key with a TableName of "Vip 1" yields "Vip 1". With no model the result is an
        /// empty string.
        /// </summary>
        public string tableName => TableModel != null
            ? (string.IsNullOrEmpty(TableModel.TableNameAsKey) ? TableModel.TableName : TableModel.TableNameAsKey)
            : string.Empty;

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            // A null model returns false before any member is read. Otherwise the model name must
            // be "DWCemeTableInfo" and its connection zone must not be "ceme".
            return model != null && model.GetModelName() == "DWCemeTableInfo" && model.ConnectionInfo.Zone != "ceme";
        }

        public override void Ping()
        {
            if (!IsValid)
                return;

            // Requests are held back while connecting, while disconnected or while changing
            // server.
            if (!Connector.IsConnecting && Connector.IsConnected && !Connector.IsChangingServer)
            {
                // Each request carries its command name both as the action and under the "_cmd"
                // key.
                Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekUserData")));
                Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekGlobalJackpotMoney", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekGlobalJackpotMoney")));
            }
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XObjectExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
            connector.OnLogin += OnLogin;
            connector.OnJoinRoom += OnJoinRoom;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            connector.On1XObjectExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
            connector.OnLogin -= OnLogin;
            connector.OnJoinRoom -= OnJoinRoom;
        }

        private void OnLogin(bool success, string username, object data, string error)
        {
            if (!IsValid)
                return;

            // During a server change the loading overlay stays visible.
            if (!Connector.IsChangingServer)
            {
                UIManage.IsLoadingModelVisible = false;
            }
        }

        private void OnJoinRoom(bool success, string error, int errorCode, int roomId)
        {
            DW.Log($"OnJoinRoom: success={success}, error={error}, errorCode={errorCode}, roomId={roomId}");

            // Only the table join started by SuperJoinYield sets _joiningTable. Clearing it here
            // releases the coroutine's second loop, and a join counts as accepted only when
            // success is true and errorCode is 0.
            if (_joiningTable)
            {
                _joiningTable = false;
                _joinTableOk = success && errorCode == 0;
                if (!_joinTableOk) JoinRefused(error);
            }
            else
            {
                DW.Log("Super join...");
            }
        }

        private void OnExtensionResponse(JsonData sfsJsonData)
        {
            if (!IsValid)
                return;

            // Ceme lobby can't process this action
            if (Connector.Debug) DW.Log("OnExtensionResponse: 1X");
        }

        private void OnExtensionResponse(SFSObject sfsData)
        {
            if (!IsValid)
                return;

            if (Connector.Debug) DW.Log("OnExtensionResponse: " + SmartFoxDataExtension1X.Dump(sfsData, 1));
        }

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
        {
            // One deadline covers both the lobby join and the table join, so time spent joining
            // the lobby shortens what is left for the table.
            var timeToBreak = Time.fixedTime + _timeOut;

            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);
            Connector.JoinRoom(lobbyName);

            // Each frame checks connection, then login, then the deadline. The first failing check
            // ends the coroutine through its matching callback.
            while (Connector.IsJoining)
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

            // Compares case-insensitively using the current culture.
            if (!Connector.GetCurrentActiveRoomName().Equals(lobbyName, StringComparison.CurrentCultureIgnoreCase))
            {
                if (Connector.Debug) DW.Log("Invalid lobby room!");
                
                UIManage.IsLoadingModelVisible = false;
                UIManage.HideInlineLoading();
                UIManage.ShowMessageDialog("Error", "Can't join table!", UIMessageDialogActionStyle.Ok);
                yield break;
            }

            // The "vvip" replacement must run before "vip", otherwise "vvip" would become "vVIP".
            // The Contains checks are case-sensitive, so an already uppercased "VVIP" is left
            // alone. Worked example: "VVIP 4 Player" is lowered to "vvip 4 player", becomes "VVIP
            // 4 player", is skipped by the "vip" step, and ends as "VVIP 4 Player". The "Player"
            // replacement changes every "player" in the name, not just the one in "4 player".
            var newRoomName = tableName.ToLower();
            newRoomName = newRoomName.Contains("vvip") ? newRoomName.Replace("vvip", "VVIP") : newRoomName;
            newRoomName = newRoomName.Contains("vip") ? newRoomName.Replace("vip", "VIP") : newRoomName;
            newRoomName = newRoomName.Contains("4 player") ? newRoomName.Replace("player", "Player") : newRoomName;
            newRoomName = newRoomName.UppercaseFirst();
            DW.Log($"JoinRoom: {newRoomName}, {TableModel.Print()}");

            Connector.JoinRoom(newRoomName);
            // _joiningTable keeps the loop below waiting until OnJoinRoom reports, even after the
            // connector stops joining.
            _joiningTable = true;
            _joinTableOk = false;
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

            // A refused join has already been reported through JoinRefused in OnJoinRoom.
            if (!_joinTableOk)
            {
                yield break;
            }

            // The game scene is loaded and moved to before the lobby scene is unloaded. The
            // success callback runs last.
            yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_ceme_new", true); //NOTE: DOMINOBOARD LOAD SCENE
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            Singleton<DWSceneManager>.Instance.MoveToScene("scene_ceme_new"); //NOTE: DOMINOBOARD LOAD SCENE
            Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");

            _joinRoomSuccess();
        }
    }
}
