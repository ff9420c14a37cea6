// Stand-in for the SmartFoxServer game server: one in-process server for the 2X and 1X client stand-ins.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Sfs2X
{
    internal interface IGameClient
    {
        void Push(string cmd, string json);
        void Tick();
    }

    public static class GameServer
    {
        public class Message
        {
            public string Client, Kind, Cmd, Json;
            public override string ToString() { return ">> " + Client + " " + Kind + " " + Cmd + " " + Json; }
        }

        public static readonly List<Message> Sent = new List<Message>();
        private static readonly List<IGameClient> connected = new List<IGameClient>();
        private static readonly List<IGameClient> clients = new List<IGameClient>();
        private static readonly Dictionary<int, string> rooms = new Dictionary<int, string>();

        static GameServer() { UnityEngine.PlayerLoop.OnFrame += () => { foreach (IGameClient c in clients.ToArray()) c.Tick(); }; }

        // The server sends an extension response with this command to every connected client.
        public static void Push(string cmd, string json)
        {
            if (string.IsNullOrEmpty(json)) json = "{}";
            JsonDocument.Parse(json).Dispose();
            Console.WriteLine("<< server ext " + cmd + " " + json);
            foreach (IGameClient c in connected.ToArray()) c.Push(cmd, json);
        }

        public static bool HasSent(string cmd, int from = 0)
        {
            for (int i = from; i < Sent.Count; i++) if (Sent[i].Cmd == cmd) return true;
            return false;
        }

        public static void Reset() { Sent.Clear(); connected.Clear(); clients.Clear(); rooms.Clear(); SmartFoxClientAPI.SFSEvent.Clear(); }

        internal static void Record(string client, string kind, string cmd, string json)
        {
            Message m = new Message { Client = client, Kind = kind, Cmd = cmd, Json = json };
            Sent.Add(m);
            Console.WriteLine(m);
        }

        internal static void Log(string client, string line) { Console.WriteLine("-- " + client + " " + line); }

        internal static void Created(IGameClient c) { clients.Add(c); }

        internal static void Connect(IGameClient c, bool on)
        {
            connected.Remove(c);
            if (on) connected.Add(c);
        }

        // Rooms are made on demand: by id (named "Room<id>"), or by name (next free id).
        internal static int RoomId(object idOrName)
        {
            string name = Convert.ToString(idOrName);
            int id = 1;
            if (idOrName is int) id = (int)idOrName;
            else
            {
                foreach (KeyValuePair<int, string> r in rooms) if (r.Value == name) return r.Key;
                while (rooms.ContainsKey(id)) id++;
            }
            if (!rooms.ContainsKey(id)) rooms[id] = idOrName is int ? "Room" + id : name;
            return id;
        }

        internal static string RoomName(int id) { return rooms[id]; }
    }
}
