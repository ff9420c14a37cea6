// Stand-in for the SmartFox 1X client (SmartFoxClientAPI.SmartFoxClient, SFSEvent): no network, talks to the in-process Sfs2X.GameServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using LitJson;
using Sfs2X;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    public class SmartFoxClient : IGameClient
    {
        private readonly Queue<Action> events = new Queue<Action>();
        private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        private bool connected;

        public SmartFoxClient() : this(false) { }
        public SmartFoxClient(bool debug) { this.debug = debug; GameServer.Created(this); }

        public bool debug;
        public int activeRoomId = -1;
        public int myUserId = -1;
        public string myUserName;

        public bool IsConnected() { return connected; }
        public Room GetActiveRoom() { return GetRoom(activeRoomId); }
        public Room GetRoom(int id) { Room r; return rooms.TryGetValue(id, out r) ? r : null; }

        public Room GetRoomByName(string name)
        {
            foreach (Room r in rooms.Values) if (r.GetName() == name) return r;
            return null;
        }

        public void Connect(string ipAdr, int port)
        {
            GameServer.Log("sfs1x", "connect " + ipAdr + ":" + port + " (in-process server, not dialled)");
            events.Enqueue(() =>
            {
                connected = true;
                GameServer.Connect(this, true);
                if (SFSEvent.onConnection != null) SFSEvent.onConnection(true, null);
            });
        }

        public void Disconnect()
        {
            if (!connected) return;
            GameServer.Log("sfs1x", "disconnect");
            connected = false;
            GameServer.Connect(this, false);
            activeRoomId = myUserId = -1;
            rooms.Clear();
            events.Enqueue(() => { if (SFSEvent.onConnectionLost != null) SFSEvent.onConnectionLost(); });
        }

        public void Login(string zone, string name, string pass)
        {
            if (!Online("login")) return;
            GameServer.Log("sfs1x", "login " + name + " zone " + zone);
            events.Enqueue(() =>
            {
                myUserId = 1;
                myUserName = name;
                if (SFSEvent.onLogin != null) SFSEvent.onLogin(true, name, null);
            });
        }

        public void Logout()
        {
            if (!Online("logout")) return;
            GameServer.Log("sfs1x", "logout");
            events.Enqueue(() =>
            {
                activeRoomId = myUserId = -1;
                rooms.Clear();
                if (SFSEvent.onLogout != null) SFSEvent.onLogout();
            });
        }

        public void JoinRoom(object newRoom, string pword = "", bool isSpectator = false, bool dontLeave = false, int oldRoom = -1)
        {
            if (!Online("join")) return;
            int id = GameServer.RoomId(newRoom);
            GameServer.Log("sfs1x", "join room " + id + " " + GameServer.RoomName(id));
            events.Enqueue(() =>
            {
                if (!dontLeave) Left(oldRoom == -1 ? activeRoomId : oldRoom);
                Room room = GetRoom(id) ?? (rooms[id] = new Room(id, GameServer.RoomName(id)));
                room.AddUser(new User(myUserId, myUserName));
                activeRoomId = id;
                if (SFSEvent.onJoinRoom != null) SFSEvent.onJoinRoom(room);
            });
        }

        public void LeaveRoom(int roomId)
        {
            if (!Online("leave") || GetRoom(roomId) == null) return;
            GameServer.Log("sfs1x", "leave room " + roomId + " " + GetRoom(roomId).GetName());
            events.Enqueue(() =>
            {
                Left(roomId);
                if (SFSEvent.onUserLeaveRoom != null) SFSEvent.onUserLeaveRoom(roomId, myUserId, myUserName);
            });
        }

        private void Left(int roomId)
        {
            Room room = GetRoom(roomId);
            if (room != null) room.RemoveUser(myUserId);
            if (activeRoomId == roomId) activeRoomId = -1;
        }

        public void SendXtMessage(string xtName, string cmd, ICollection paramObj, string type = "xml", int roomId = -1)
        {
            if (Online("xt " + cmd)) GameServer.Record("sfs1x", "ext", cmd, JsonSerializer.Serialize(Plain(paramObj)));
        }

        private static object Plain(object o)
        {
            if (o is IDictionary)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (DictionaryEntry e in (IDictionary)o) d[Convert.ToString(e.Key)] = Plain(e.Value);
                return d;
            }
            if (o is ICollection)
            {
                List<object> l = new List<object>();
                foreach (object i in (ICollection)o) l.Add(Plain(i));
                return l;
            }
            return o;
        }

        public void SendPublicMessage(string message, int roomId = -1)
        {
            if (!Online("public message")) return;
            GameServer.Record("sfs1x", "pub", message, "{}");
            User me = new User(myUserId, myUserName);
            int rid = roomId == -1 ? activeRoomId : roomId;
            events.Enqueue(() => { if (SFSEvent.onPublicMessage != null) SFSEvent.onPublicMessage(message, me, rid); });
        }

        private bool Online(string what)
        {
            if (!connected) GameServer.Log("sfs1x", "not connected: " + what + " dropped");
            return connected;
        }

        // Events wait here until the frame loop (or ProcessEventQueue) hands them to the SFSEvent listeners.
        public void ProcessEventQueue()
        {
            for (int n = events.Count; n > 0 && events.Count > 0; n--) events.Dequeue()();
        }

        void IGameClient.Tick() { ProcessEventQueue(); }

        void IGameClient.Push(string cmd, string json)
        {
            events.Enqueue(() =>
            {
                JsonData data = JsonMapper.ToObject(json);
                if (!data.ContainsKey("_cmd")) data["_cmd"] = cmd;
                if (SFSEvent.onExtensionResponse != null) SFSEvent.onExtensionResponse(data, "json");
            });
        }
    }

    public static class SFSEvent
    {
        public delegate void OnConnectionDelegate(bool success, string error);
        public delegate void OnConnectionLostDelegate();
        public delegate void OnLoginDelegate(bool success, string name, string error);
        public delegate void OnLogoutDelegate();
        public delegate void OnJoinRoomDelegate(Room room);
        public delegate void OnUserLeaveRoomDelegate(int roomId, int userId, string userName);
        public delegate void OnExtensionResponseDelegate(object dataObj, string type);
        public delegate void OnPublicMessageDelegate(string message, User sender, int roomId);

        public static OnConnectionDelegate onConnection;
        public static OnConnectionLostDelegate onConnectionLost;
        public static OnLoginDelegate onLogin;
        public static OnLogoutDelegate onLogout;
        public static OnJoinRoomDelegate onJoinRoom;
        public static OnUserLeaveRoomDelegate onUserLeaveRoom;
        public static OnExtensionResponseDelegate onExtensionResponse;
        public static OnPublicMessageDelegate onPublicMessage;

        internal static void Clear()
        {
            onConnection = null; onConnectionLost = null; onLogin = null; onLogout = null;
            onJoinRoom = null; onUserLeaveRoom = null; onExtensionResponse = null; onPublicMessage = null;
        }
    }
}
