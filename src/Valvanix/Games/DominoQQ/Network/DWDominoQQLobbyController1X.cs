// Own lobby controller: joins a DominoQQ table on SmartFox 1X (the table's room by name) and opens the game's scene.
using System.Collections;
using CodeLib.Controller;
using Ralnerex.UI;
using SmartFox;
using SmartFox.V1X;
using SmartFoxClientAPI.Data;
using UnityEngine;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;

namespace Valvanix.Games.DominoQQ.Network
{
    public class DWDominoQQLobbyController1X : DWLobbyNetworkControllerBase
    {
        public string tableName { get { return TableModel != null ? (string.IsNullOrEmpty(TableModel.TableNameAsKey) ? TableModel.TableName : TableModel.TableNameAsKey) : string.Empty; } }

        public DWDominoQQLobbyController1X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.SFS1X)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWDominoQQTableInfo;
        }

        public override void Ping()
        {
            if (!IsValid) return;
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;

            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekUserData", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekUserData")));
            Connector.Send(SmartFox1XRequest.AsObject(extensionName, "cekGlobalJackpotMoney", SmartFoxDataExtension1X.Put(new Hashtable(), "_cmd", "cekGlobalJackpotMoney")));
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

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
        {
            float timeToBreak = Time.fixedTime + _timeOut;
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);

            string newRoomName = tableName.ToLower();
            newRoomName = newRoomName.Contains("vvip") ? newRoomName.Replace("vvip", "VVIP") : newRoomName;
            newRoomName = newRoomName.Contains("vip") ? newRoomName.Replace("vip", "VIP") : newRoomName;
            newRoomName = newRoomName.UppercaseFirst();
            DW.Log("JoinRoom: " + newRoomName + ", " + TableModel.Print());

            _joiningTable = true;
            _joinTableOk = false;
            Connector.JoinRoom(newRoomName);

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
                UIManage.HideInlineLoading();
                UIManage.ShowMessageDialog("Error", "Can't join table!", UIMessageDialogActionStyle.Ok);
                yield break;
            }

            yield return DWSceneManager.Instance.LoadSceneAsync("scene_dominoqq", true);
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            DWSceneManager.Instance.MoveToScene("scene_dominoqq");
            DWSceneManager.Instance.UnloadScene("scene_lobby");
            _joinRoomSuccess();
        }
    }
}
