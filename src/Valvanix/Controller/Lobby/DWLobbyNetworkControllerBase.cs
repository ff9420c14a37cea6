// Own lobby network base: a game's lobby controller for one protocol; for its own tables it connects and logs in to the table's server, then the subclass joins the table (SuperJoinYield).
using System.Collections;
using CodeLib.Controller;
using Ralnerex.UI;
using SmartFox;
using SmartFox.V2X;
using UnityEngine;
using Valvanix.API.Response;
using Valvanix.Manager;

namespace Valvanix.Controller.Lobby
{
    public abstract class DWLobbyNetworkControllerBase : SmartFoxController, DWLobbyControllerInterface
    {
        public string extensionName;
        public string zoneName;

        protected float _timeOut = 15f;
        protected bool _joiningTable;
        protected bool _joinTableOk;

        public DWListTableResponse.DWTableInfo TableModel { get; private set; }

        // The lobby passes itself, or nothing; the join runs on the connector, which outlives the lobby.
        protected DWLobbyNetworkControllerBase(DWLobbyController lobbyController, SFSInterface connectionType) : base(connectionType)
        {
            SubscribeEvents(Connector);
        }

        public abstract bool IsValidTable(DWListTableResponse.DWTableInfo model);

        public abstract IEnumerator SuperJoinYield(string host, int? port, string zone, string userName, string token, int tableId);

        public virtual void Ping()
        {
            if (!IsValid || ConnectionType == SFSInterface.SFS1X) return;
            if (Connector.IsConnecting || !Connector.IsConnected || Connector.IsChangingServer) return;
            Connector.Send(SmartFox2XRequest.Create("keepConnect"));
        }

        // Every lobby controller is asked; the one for this kind of table and this protocol joins it.
        public void JoinTable(DWListTableResponse.DWTableInfo table)
        {
            if (table == null || table.ConnectionInfo == null || table.ConnectionInfo.Version != ConnectionType || !IsValidTable(table)) return;
            OnJoinTable(table);
        }

        protected virtual void OnJoinTable(DWListTableResponse.DWTableInfo table)
        {
            TableModel = table;
            Connector.StartCoroutine(ConnectAndJoinYield());
        }

        // Connects and logs in to the table's server (zone as the lobby set it), then the subclass joins the table.
        private IEnumerator ConnectAndJoinYield()
        {
            DWListTableResponse.SmartFoxConnectionInfo server = TableModel.ConnectionInfo;
            string zone = string.IsNullOrEmpty(zoneName) ? server.Zone : zoneName;
            string userName = DWGlobal.Instance.UserId;
            string token = DWGlobal.Instance.Cookie;
            float timeToBreak = Time.fixedTime + _timeOut;

            Log(string.Format("JoinTable: {0} on {1}, zone {2}", TableModel.TableId, server, zone));
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("CONNECTING"), true);
            Connector.Connect(ConnectionType, server.Host, server.Port, zone, userName, token);
            while (Connector.IsConnecting && Time.fixedTime <= timeToBreak)
                yield return null;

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

            yield return SuperJoinYield(server.Host, server.Port, zone, userName, token, TableModel.TableId);
        }

        protected void _failedConnection()
        {
            JoinFailed("Error_Connected_to_server");
        }

        protected void _notLoggedIn()
        {
            JoinFailed("LOGIN_FAILED");
        }

        protected void _joinRoomSuccess()
        {
            _joiningTable = false;
            Log("Joined table " + TableModel.TableId);
        }

        protected void JoinFailed(string message)
        {
            _joiningTable = false;
            _joinTableOk = false;
            UIManage.IsLoadingModelVisible = false;
            UIManage.HideInlineLoading();
            UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(message), UIMessageDialogActionStyle.Ok);
        }

        // A table join that the server refused: its error, or the connection error when it gives none.
        protected void JoinRefused(string error)
        {
            JoinFailed(string.IsNullOrEmpty(error) ? "Error_Connected_to_server" : error);
        }

        protected void OnConnectionLost(string reason)
        {
            if (!IsValid || !_joiningTable) return;
            Log("Connection lost while joining: " + reason);
            _failedConnection();
        }
    }
}
