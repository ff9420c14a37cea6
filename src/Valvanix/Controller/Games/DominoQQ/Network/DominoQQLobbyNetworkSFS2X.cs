/*
 * Joins a DominoQQ table from the lobby over SmartFox 2X and then switches scenes. SuperJoinYield
 * sends a joinRoomByTableId request and polls every frame. OnExtensionResponse reads the server's
 * reply and clears _joiningTable. The loop stops on that reply, on lost connection or login, or on
 * a timeout. A successful reply loads the game scene, moves to it and unloads the lobby. The two
 * event handlers are attached and detached as a pair by the base class overrides.
 */
#region

using System.Collections;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Controller.Games.DominoQQ.Network;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using SmartFox.V2X;
using Sfs2X.Entities.Data;
using com.kleberswf.lib.core;

#endregion

namespace Valvanix.Controller.Games.DominoQQ.Network
{
    public class DominoQQLobbyNetworkSFS2X : DWLobbyNetworkControllerBase
    {
        public DominoQQLobbyNetworkSFS2X()
            : base(null, SmartFox.SFSInterface.SFS2X)
        {
        }

        protected override void SubscribeEvents(SmartFox.SmartfoxConnector connector)
        {
            connector.On2XExtensionResponse += OnExtensionResponse;
            connector.OnConnectionLost += OnConnectionLost;
        }

        protected override void UnSubscribeEvents(SmartFox.SmartfoxConnector connector)
        {
            connector.On2XExtensionResponse -= OnExtensionResponse;
            connector.OnConnectionLost -= OnConnectionLost;
        }

        /// <summary>
        /// A reply is handled only while a join is pending. Success needs an errorCode key equal to
        /// 0. A missing key or any other code counts as failure and passes errorMessage to
        /// JoinFailed.
        /// </summary>
        protected void OnExtensionResponse(string cmd, Sfs2X.Entities.SFSRoom room, SFSObject data, long packetId)
        {
            if (!IsValid) return;
            switch (cmd)
            {
                case "joinRoomByTableId":
                    if (!_joiningTable) break;
                    _joiningTable = false;
                    _joinTableOk = data.ContainsKey("errorCode") && data.GetInt("errorCode") == 0;
                    if (_joinTableOk == false) JoinFailed(data.GetUtfString("errorMessage"));
                    break;
            }
        }

        /// <summary>
        /// A table belongs to this game only if its connection zone matches this controller's zone.
        /// </summary>
        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model != null && model.ConnectionInfo.Zone == zoneName;
        }

        public override IEnumerator SuperJoinYield(string host, int? port, string zone, string userName,
            string token, int tableId)
        {
            // The deadline uses fixed time, so it measures game time rather than wall-clock time.
            var timeToBreak = UnityEngine.Time.fixedTime + _timeOut;

            Ralnerex.UI.UIManage.ShowInlineLoading(DWLocalizationManager.GetString("JOINING"), true);

            // Only tableId goes into the request; the connection arguments are used just for the
            // log line below.
            Connector.Send(SmartFox2XRequest.Create("joinRoomByTableId",
                new SFSObject().Append("tableId", tableId)));

            _joiningTable = true;
            _joinTableOk = false;

            DW.Log(string.Format(
                "SuperJoinYield:::::host={0}, port={1}, zone={2}, userName={3}, token={4}, tableId={5}", host, port, zone,
                userName, token, tableId));

            // Each failure check ends the coroutine after calling its handler. A reply that
            // arrives in time clears _joiningTable and ends the loop instead.
            while (Connector.IsJoining || _joiningTable)
            {
                if (Connector.Debug) DW.Error(string.Format("Joining room ..."));
                if (Connector.IsConnected == false)
                {
                    _failedConnection();
                    yield break;
                }

                if (Connector.IsLoggedIn == false)
                {
                    _notLoggedIn();
                    yield break;
                }

                if (UnityEngine.Time.fixedTime > timeToBreak)
                {
                    _failedConnection();
                    yield break;
                }

                yield return null;
            }

            // A failed reply has already gone to JoinFailed in OnExtensionResponse, so here the
            // coroutine just stops without loading a scene.
            if (_joinTableOk == false)
            {
                yield break;
            }

            // The game scene is fully loaded before the lobby is unloaded, so some scene is
            // present the whole time.
            yield return Singleton<DWSceneManager>.Instance.LoadSceneAsync("scene_dominoqq_new");
            Ralnerex.UI.UIManage.HideInlineLoading();
            Ralnerex.UI.UIManage.IsLoadingModelVisible = false;
            Singleton<DWSceneManager>.Instance.MoveToScene("scene_dominoqq_new");
            Singleton<DWSceneManager>.Instance.UnloadScene("scene_lobby");
            _joinRoomSuccess();
        }
    }
}
