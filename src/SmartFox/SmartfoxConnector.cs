// Own SmartfoxConnector: the app's one SmartFox connection (2X or 1X client): connect and log in to a table's zone, join/leave rooms, send requests, raise the events the networks listen to.
using System;
using com.kleberswf.lib.core;
using LitJson;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using SmartFox.V1X;
using SmartFox.V2X;

namespace SmartFox
{
    public delegate void OnSFS2XExtensionResponseDelegate(string cmd, SFSRoom room, SFSObject data, long packetId);
    public delegate void OnSFS1XExtensionResponseJSONDelegate(JsonData data);
    public delegate void OnSFS1XExtensionResponseObjectDelegate(SmartFoxClientAPI.Data.SFSObject data);
    public delegate void OnConnectionLostDelegate(string reason);
    public delegate void OnLoginDelegate(bool success, string userName, object data, string error);
    public delegate void OnJoinRoomDelegate(bool success, string error, int errorCode, int roomId);
    public delegate void OnUserLeaveRoomDelegate(int roomId, string user, bool isMe);
    public delegate void OnModeratorMessageDelegate(string message, string user, object data);
    public delegate void OnPublicMessageDelegate(string message, string user, int roomId, object data);

    public class SmartfoxConnector : Singleton<SmartfoxConnector>
    {
        public bool Debug;

        public event OnSFS2XExtensionResponseDelegate On2XExtensionResponse;
        public event OnSFS1XExtensionResponseJSONDelegate On1XJSONExtensionResponse;
        public event OnSFS1XExtensionResponseObjectDelegate On1XObjectExtensionResponse;
        public event OnConnectionLostDelegate OnConnectionLost;
        public event OnLoginDelegate OnLogin;
        public event OnJoinRoomDelegate OnJoinRoom;
        public event OnUserLeaveRoomDelegate OnUserLeaveRoom;
        public event OnModeratorMessageDelegate OnModeratorMessage;
        public event OnPublicMessageDelegate OnPublicMessage;

        private Sfs2X.SmartFox sfs2x;
        private SmartFoxClientAPI.SmartFoxClient sfs1x;
        private string userName, password;

        public SFSInterface ConnectionType { get; private set; }
        public string host { get; private set; }
        public int port { get; private set; }
        public string zone { get; private set; }
        public bool IsConnecting { get; private set; }
        public bool IsChangingServer { get; private set; }
        public bool IsJoining { get; private set; }

        private bool Is1X { get { return ConnectionType == SFSInterface.SFS1X; } }

        public bool IsConnected
        {
            get { return Is1X ? sfs1x != null && sfs1x.IsConnected() : sfs2x != null && sfs2x.IsConnected; }
        }

        public bool IsLoggedIn
        {
            get { return IsConnected && (Is1X ? sfs1x.myUserId >= 0 : sfs2x.MySelf != null); }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            if (sfs2x != null) sfs2x.ProcessEvents();
            if (sfs1x != null) sfs1x.ProcessEventQueue();
        }

        private void OnDestroy()
        {
            Disconnect();
            sfs1x = null;
            sfs2x = null;
        }

        // Connects to the server and logs in to the zone; a connection to another server or protocol is dropped first (IsChangingServer).
        public void Connect(SFSInterface type, string host, int port, string zone, string userName, string password)
        {
            if (type == ConnectionType && host == this.host && port == this.port && zone == this.zone && (IsLoggedIn || IsConnecting))
                return;

            IsChangingServer = IsConnected || IsConnecting;
            Disconnect();
            ConnectionType = type;
            this.host = host;
            this.port = port;
            this.zone = zone;
            this.userName = userName;
            this.password = password;
            IsConnecting = true;

            if (Is1X)
            {
                if (sfs1x == null) sfs1x = new SmartFoxClientAPI.SmartFoxClient(Debug);
                Listen1X();
                sfs1x.Connect(host, port);
            }
            else
            {
                if (sfs2x == null) Listen2X(sfs2x = new Sfs2X.SmartFox(Debug));
                sfs2x.Connect(new ConfigData { Host = host, Port = port, Zone = zone, Debug = Debug });
            }
        }

        public void JoinRoom(object idOrName)
        {
            if (!IsLoggedIn)
            {
                DW.Warn("SmartfoxConnector: not logged in, can't join room " + idOrName);
                return;
            }

            IsJoining = true;
            if (Is1X) sfs1x.JoinRoom(idOrName);
            else sfs2x.Send(new JoinRoomRequest(idOrName));
        }

        public void LeaveRoom(int roomId)
        {
            if (!IsConnected) return;

            if (Is1X) sfs1x.LeaveRoom(roomId == -1 ? sfs1x.activeRoomId : roomId);
            else
            {
                Room room = GetRoom(roomId);
                if (room != null) sfs2x.Send(new LeaveRoomRequest(room));
            }
        }

        private Room GetRoom(int roomId)
        {
            return roomId == -1 ? sfs2x.LastJoinedRoom : sfs2x.GetRoomById(roomId);
        }

        public int GetCurrentActiveRoomId()
        {
            if (!IsConnected) return -1;
            if (Is1X) return sfs1x.activeRoomId;
            return sfs2x.LastJoinedRoom != null ? sfs2x.LastJoinedRoom.Id : -1;
        }

        public string GetCurrentActiveRoomName()
        {
            if (!IsConnected) return string.Empty;
            if (Is1X) return sfs1x.GetActiveRoom() != null ? sfs1x.GetActiveRoom().GetName() : string.Empty;
            return sfs2x.LastJoinedRoom != null ? sfs2x.LastJoinedRoom.Name : string.Empty;
        }

        public void Send(ISmartfoxRequest request)
        {
            SmartFox2XRequest request2X = request as SmartFox2XRequest;
            SmartFox1XRequest request1X = request as SmartFox1XRequest;

            if (request2X != null && !Is1X && sfs2x != null)
                sfs2x.Send(new ExtensionRequest(request2X.Cmd, request2X.Params, request2X.RoomId == null ? null : GetRoom(request2X.RoomId.Value)));
            else if (request1X != null && Is1X && sfs1x != null)
                sfs1x.SendXtMessage(request1X.Extension, request1X.Cmd, request1X.Params, request1X.Type);
            else
                DW.Warn("SmartfoxConnector: " + request + " can't go over the " + ConnectionType + " connection, dropped");
        }

        public void SendPublicMessage(string message)
        {
            if (Is1X && sfs1x != null) sfs1x.SendPublicMessage(message);
            else if (!Is1X && sfs2x != null) sfs2x.Send(new PublicMessageRequest(message));
        }

        private void Disconnect()
        {
            IsJoining = false;
            if (sfs2x != null) sfs2x.Disconnect();
            if (sfs1x != null) sfs1x.Disconnect();
        }

        private void Connected(bool success, string error)
        {
            if (!success)
            {
                IsConnecting = IsChangingServer = false;
                DW.Warn("SmartfoxConnector: connection to " + host + ":" + port + " failed: " + error);
            }
            else if (Is1X) sfs1x.Login(zone, userName, password);
            else sfs2x.Send(new LoginRequest(userName, password, zone));
        }

        private void LoggedIn(bool success, string name, object data, string error)
        {
            IsConnecting = IsChangingServer = false;
            OnLogin?.Invoke(success, name, data, error);
        }

        private void Joined(bool success, string error, int errorCode, int roomId)
        {
            IsJoining = false;
            OnJoinRoom?.Invoke(success, error, errorCode, roomId);
        }

        // The old connection's loss while changing server, or the unused client's, is no news to the networks.
        private void Lost(bool from1X, string reason)
        {
            if (from1X != Is1X || IsChangingServer) return;
            IsConnecting = IsJoining = false;
            OnConnectionLost?.Invoke(reason);
        }

        private static object Param(BaseEvent evt, string key)
        {
            object value;
            return evt.Params.TryGetValue(key, out value) ? value : null;
        }

        private void Listen2X(Sfs2X.SmartFox sfs)
        {
            sfs.AddEventListener(SFSEvent.CONNECTION, evt => Connected((bool)Param(evt, "success"), (string)Param(evt, "errorMessage")));
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, evt => Lost(false, (string)Param(evt, "reason")));
            sfs.AddEventListener(SFSEvent.LOGIN, evt => LoggedIn(true, ((User)Param(evt, "user")).Name, Param(evt, "data"), null));
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, evt => LoggedIn(false, userName, null, (string)Param(evt, "errorMessage")));
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, evt => Joined(true, null, 0, ((Room)Param(evt, "room")).Id));
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, evt => Joined(false, (string)Param(evt, "errorMessage"), Convert.ToInt32(Param(evt, "errorCode")), -1));
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, evt =>
            {
                User user = (User)Param(evt, "user");
                OnUserLeaveRoom?.Invoke(((Room)Param(evt, "room")).Id, user.Name, user.IsItMe);
            });
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, evt => On2XExtensionResponse?.Invoke((string)Param(evt, "cmd"),
                Param(evt, "room") as SFSRoom, Param(evt, "params") as SFSObject, Convert.ToInt64(Param(evt, "packetId") ?? -1L)));
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, evt => OnPublicMessage?.Invoke((string)Param(evt, "message"),
                ((User)Param(evt, "sender")).Name, ((Room)Param(evt, "room")).Id, Param(evt, "data")));
            sfs.AddEventListener(SFSEvent.MODERATOR_MESSAGE, evt => OnModeratorMessage?.Invoke((string)Param(evt, "message"),
                Param(evt, "sender") is User ? ((User)Param(evt, "sender")).Name : null, Param(evt, "data")));
        }

        // The 1X client reports through static delegates; they are (re)bound at each 1X connect.
        private void Listen1X()
        {
            SmartFoxClientAPI.SFSEvent.onConnection = (success, error) => Connected(success, error);
            SmartFoxClientAPI.SFSEvent.onConnectionLost = () => { if (sfs1x != null) Lost(true, "unknown"); };
            SmartFoxClientAPI.SFSEvent.onLogin = (success, name, error) => LoggedIn(success, name, null, error);
            SmartFoxClientAPI.SFSEvent.onJoinRoom = room => Joined(true, null, 0, room.GetId());
            SmartFoxClientAPI.SFSEvent.onUserLeaveRoom = (roomId, userId, name) => OnUserLeaveRoom?.Invoke(roomId, name, sfs1x != null && userId == sfs1x.myUserId);
            SmartFoxClientAPI.SFSEvent.onPublicMessage = (message, sender, roomId) => OnPublicMessage?.Invoke(message, sender.GetName(), roomId, null);
            SmartFoxClientAPI.SFSEvent.onExtensionResponse = (data, type) =>
            {
                if (data is JsonData) On1XJSONExtensionResponse?.Invoke((JsonData)data);
                else if (data is SmartFoxClientAPI.Data.SFSObject) On1XObjectExtensionResponse?.Invoke((SmartFoxClientAPI.Data.SFSObject)data);
            };
        }
    }
}
