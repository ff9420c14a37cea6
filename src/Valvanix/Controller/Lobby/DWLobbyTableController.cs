// Own lobby network bases: the table join that the per-game lobby controllers written for this code share; on 1X the
// table's room is joined by name, on 2X by joinRoomByTableId; then the game's scene opens in place of the lobby.
using System.Collections;
using CodeLib.Controller;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V1X;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.Manager;

namespace Valvanix.Controller.Lobby
{
    public abstract class DWLobbyTableController : DWLobbyNetworkControllerBase
    {
        private readonly string _sceneName;

        protected DWLobbyTableController(DWLobbyController lobbyController, SFSInterface connectionType, string sceneName)
            : base(lobbyController, connectionType)
        {
            _sceneName = sceneName;
        }

        protected abstract void RequestJoin(int tableId);

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
        {
            float timeToBreak = Time.fixedTime + _timeOut;
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);

            _joiningTable = true;
            _joinTableOk = false;
            RequestJoin(tableId);

            while (Connector.IsJoining || _joiningTable)
            {
                if (!Connector.IsConnected || Time.fixedTime > timeToBreak)
                {
                    _failedConnection();
                    yield break;
                }
                if (!Connector.IsLoggedIn)
                {
                    _notLoggedIn();
                    yield break;
                }
                yield return null;
            }

            if (!_joinTableOk)
            {
                OnJoinRefused();
                yield break;
            }

            yield return DWSceneManager.Instance.LoadSceneAsync(_sceneName, true);
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            DWSceneManager.Instance.MoveToScene(_sceneName);
            DWSceneManager.Instance.UnloadScene("scene_lobby");
            _joinRoomSuccess();
        }

        protected virtual void OnJoinRefused()
        {
        }
    }

    // 1X: joins the table's room by its name, as the first-commit 1X lobby controllers do, and pings the extension.
    public abstract class DWLobbyTableController1X : DWLobbyTableController
    {
        public string tableName { get { return TableModel != null ? (string.IsNullOrEmpty(TableModel.TableNameAsKey) ? TableModel.TableName : TableModel.TableNameAsKey) : string.Empty; } }

        protected DWLobbyTableController1X(DWLobbyController lobbyController, SFSInterface connectionType, string sceneName)
            : base(lobbyController, connectionType, sceneName)
        {
        }

        public override void Ping()
        {
            if (!IsValid) return;
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;

            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", SmartFoxClientAPI.Data.SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekUserData")));
            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekGlobalJackpotMoney", SmartFoxClientAPI.Data.SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekGlobalJackpotMoney")));
        }

        protected override void SubscribeEvents(SmartfoxConnector connector)
        {
            connector.OnConnectionLost += OnConnectionLost;
            connector.OnJoinRoom += OnJoinRoom;
        }

        protected override void UnSubscribeEvents(SmartfoxConnector connector)
        {
            connector.OnConnectionLost -= OnConnectionLost;
            connector.OnJoinRoom -= OnJoinRoom;
        }

        private void OnJoinRoom(bool success, string error, int errorCode, int roomId)
        {
            if (!IsValid || !_joiningTable) return;

            DW.Log(string.Format("OnJoinRoom: success={0}, error={1}, errorCode={2}, roomId={3}", success, error, errorCode, roomId));
            _joiningTable = false;
            _joinTableOk = success && errorCode == 0;
        }

        protected override void RequestJoin(int tableId)
        {
            string newRoomName = tableName.ToLower();
            newRoomName = newRoomName.Contains("vvip") ? newRoomName.Replace("vvip", "VVIP") : newRoomName;
            newRoomName = newRoomName.Contains("vip") ? newRoomName.Replace("vip", "VIP") : newRoomName;
            newRoomName = newRoomName.UppercaseFirst();
            DW.Log("JoinRoom: " + newRoomName + ", " + TableModel.Print());
            Connector.JoinRoom(newRoomName);
        }

        protected override void OnJoinRefused()
        {
            UIManage.HideInlineLoading();
            UIManage.ShowMessageDialog("Error", "Can't join table!", UIMessageDialogActionStyle.Ok);
        }
    }

    // 2X: sends joinRoomByTableId (with the table's password where the game's server takes one) and waits for its reply.
    public abstract class DWLobbyTableController2X : DWLobbyTableController
    {
        private readonly bool _sendsPassword;

        protected DWLobbyTableController2X(DWLobbyController lobbyController, SFSInterface connectionType, string sceneName, bool sendsPassword)
            : base(lobbyController, connectionType, sceneName)
        {
            _sendsPassword = sendsPassword;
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

        private void OnExtensionResponse(string cmd, SFSRoom room, SFSObject data, long packetId)
        {
            if (!IsValid || cmd != "joinRoomByTableId" || !_joiningTable) return;

            int errCode = data.GetUnstableNumberInt32("errorCode");
            _joiningTable = false;
            _joinTableOk = errCode == 0;
            if (errCode != 0)
            {
                UIManage.HideInlineLoading();
                UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(data.GetUtfString("errorMessage")), UIMessageDialogActionStyle.Ok);
            }
        }

        protected override void RequestJoin(int tableId)
        {
            SFSObject request = new SFSObject().Append("tableId", tableId);
            if (_sendsPassword)
                request.Append("pw", TableModel.TablePassword ?? string.Empty);
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId", request));
        }
    }
}
