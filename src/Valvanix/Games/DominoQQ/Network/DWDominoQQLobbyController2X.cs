// Own lobby controller: joins a DominoQQ table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using System.Collections;
using CodeLib.Controller;
using Ralnerex.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;

namespace Valvanix.Games.DominoQQ.Network
{
    public class DWDominoQQLobbyController2X : DWLobbyNetworkControllerBase
    {
        public DWDominoQQLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.SFS2X)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            // Game 2 has two kinds of 2X table: this game takes those of its zone (or of none); DominoQQLobbyNetworkSFS2X takes the "DominoQQ" zone.
            return model is DWListTableResponse.DWDominoQQTableInfo && (string.IsNullOrEmpty(model.ConnectionInfo.Zone) || model.ConnectionInfo.Zone == zoneName);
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

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId)
        {
            float timeToBreak = Time.fixedTime + _timeOut;
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);

            _joiningTable = true;
            _joinTableOk = false;
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",
                new SFSObject().Append("tableId", tableId)));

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

            if (!_joinTableOk) yield break;

            yield return DWSceneManager.Instance.LoadSceneAsync("scene_dominoqq", true);
            UIManage.HideInlineLoading();
            UIManage.IsLoadingModelVisible = false;
            DWSceneManager.Instance.MoveToScene("scene_dominoqq");
            DWSceneManager.Instance.UnloadScene("scene_lobby");
            _joinRoomSuccess();
        }
    }
}
