// Stand-in for the SmartFox 2X client (Sfs2X.SmartFox, events, ConfigData): no network, talks to the in-process GameServer.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox : IGameClient
    {
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<Action> events = new Queue<Action>();
        private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();

        public SmartFox() : this(false) { }
        public SmartFox(bool debug) { Debug = debug; ThreadSafeMode = true; GameServer.Created(this); }

        public bool Debug { get; set; }
        public bool ThreadSafeMode { get; set; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public ConfigData Config { get; private set; }
        public string CurrentZone { get; private set; }
        public User MySelf { get; private set; }
        public Room LastJoinedRoom { get; private set; }
        public SmartFox RoomManager { get { return this; } }

        public List<Room> JoinedRooms
        {
            get { List<Room> res = new List<Room>(); foreach (Room r in rooms.Values) if (r.IsJoined) res.Add(r); return res; }
        }

        public Room GetRoomById(int id) { Room r; return rooms.TryGetValue(id, out r) ? r : null; }

        public Room GetRoomByName(string name)
        {
            foreach (Room r in rooms.Values) if (r.Name == name) return r;
            return null;
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.ContainsKey(eventType)) listeners[eventType] = new List<EventListenerDelegate>();
            listeners[eventType].Add(listener);
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (listeners.ContainsKey(eventType)) listeners[eventType].Remove(listener);
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        public void Connect(string host, int port) { Connect(new ConfigData { Host = host, Port = port }); }

        public void Connect(ConfigData cfg)
        {
            Config = cfg;
            IsConnecting = true;
            GameServer.Log("sfs2x", "connect " + cfg.Host + ":" + cfg.Port + " (in-process server, not dialled)");
            events.Enqueue(() =>
            {
                if (!IsConnecting) return;
                IsConnecting = false;
                IsConnected = true;
                GameServer.Connect(this, true);
                Dispatch(SFSEvent.CONNECTION, "success", true);
            });
        }

        public void Disconnect()
        {
            if (!IsConnected && !IsConnecting) return;
            GameServer.Log("sfs2x", "disconnect");
            IsConnected = IsConnecting = false;
            GameServer.Connect(this, false);
            MySelf = null;
            LastJoinedRoom = null;
            rooms.Clear();
            events.Enqueue(() => Dispatch(SFSEvent.CONNECTION_LOST, "reason", "manual"));
        }

        public void Send(IRequest request)
        {
            if (IsConnected) ((BaseRequest)request).Execute(this);
            else GameServer.Log("sfs2x", "not connected: " + request.GetType().Name + " dropped");
        }

        // Events wait here until the caller's frame: ProcessEvents, or the frame loop when not in thread-safe mode.
        public void ProcessEvents()
        {
            for (int n = events.Count; n > 0 && events.Count > 0; n--) events.Dequeue()();
        }

        void IGameClient.Tick() { if (!ThreadSafeMode) ProcessEvents(); }

        void IGameClient.Push(string cmd, string json)
        {
            events.Enqueue(() => Dispatch(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", SFSObject.NewFromJsonData(json), "room", LastJoinedRoom, "packetId", -1L));
        }

        internal void DoLogin(string userName, string zone)
        {
            GameServer.Log("sfs2x", "login " + userName + " zone " + zone);
            events.Enqueue(() =>
            {
                CurrentZone = zone;
                MySelf = new SFSUser(1, userName, true);
                Dispatch(SFSEvent.LOGIN, "user", MySelf, "data", new SFSObject());
            });
        }

        internal void DoLogout()
        {
            GameServer.Log("sfs2x", "logout");
            events.Enqueue(() =>
            {
                MySelf = null;
                LastJoinedRoom = null;
                rooms.Clear();
                Dispatch(SFSEvent.LOGOUT, "zoneName", CurrentZone);
            });
        }

        internal void DoJoin(object idOrName, int? roomIdToLeave)
        {
            int id = GameServer.RoomId(idOrName);
            GameServer.Log("sfs2x", "join room " + id + " " + GameServer.RoomName(id));
            events.Enqueue(() =>
            {
                if (roomIdToLeave != -1 && LastJoinedRoom != null && LastJoinedRoom.Id != id) Left(GetRoomById(roomIdToLeave ?? LastJoinedRoom.Id));
                Room room = GetRoomById(id) ?? (rooms[id] = new SFSRoom(id, GameServer.RoomName(id)));
                room.IsJoined = true;
                if (!room.UserList.Contains(MySelf)) room.UserList.Add(MySelf);
                LastJoinedRoom = room;
                Dispatch(SFSEvent.ROOM_JOIN, "room", room);
            });
        }

        internal void DoLeave(Room room)
        {
            if (room == null) return;
            GameServer.Log("sfs2x", "leave room " + room.Id + " " + room.Name);
            events.Enqueue(() =>
            {
                Left(room);
                Dispatch(SFSEvent.USER_EXIT_ROOM, "user", MySelf, "room", room);
            });
        }

        private void Left(Room room)
        {
            if (room == null) return;
            room.IsJoined = false;
            room.UserList.Remove(MySelf);
            if (LastJoinedRoom == room) LastJoinedRoom = JoinedRooms.Count > 0 ? JoinedRooms[JoinedRooms.Count - 1] : null;
        }

        internal void DoPublicMessage(string message, ISFSObject data, Room room)
        {
            GameServer.Record("sfs2x", "pub", message, data == null ? "{}" : data.ToJson());
            events.Enqueue(() => Dispatch(SFSEvent.PUBLIC_MESSAGE, "room", room, "sender", MySelf, "message", message, "data", data));
        }

        private void Dispatch(string type, params object[] args)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            for (int i = 0; i + 1 < args.Length; i += 2) p[(string)args[i]] = args[i + 1];
            List<EventListenerDelegate> list;
            if (listeners.TryGetValue(type, out list))
                foreach (EventListenerDelegate l in list.ToArray()) l(new SFSEvent(type, p));
        }
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary<string, object> args) { Type = type; Params = args; }
        public string Type { get; private set; }
        public IDictionary<string, object> Params { get; private set; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection", CONNECTION_LOST = "connectionLost", LOGIN = "login", LOGIN_ERROR = "loginError",
            LOGOUT = "logout", ROOM_JOIN = "roomJoin", ROOM_JOIN_ERROR = "roomJoinError", USER_EXIT_ROOM = "userExitRoom",
            EXTENSION_RESPONSE = "extensionResponse", PUBLIC_MESSAGE = "publicMessage", MODERATOR_MESSAGE = "moderatorMessage";

        public SFSEvent(string type, IDictionary<string, object> args) : base(type, args) { }
    }
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host = "127.0.0.1";
        public int Port = 9933;
        public string Zone;
        public bool Debug;
    }
}
