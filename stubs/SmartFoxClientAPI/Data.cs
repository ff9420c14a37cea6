// Stand-in for the SmartFox 1X client's SmartFoxClientAPI.Data types (library not available here).
using System;
using System.Collections;
using System.Globalization;

namespace SmartFoxClientAPI.Data
{
    public class SFSObject
    {
        private readonly Hashtable map = new Hashtable();

        public void Put(object key, object val) { map[key] = val; }
        public object Get(object key) { return map[key]; }
        public string GetString(object key) { object v = map[key]; return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture); }
        public double GetNumber(object key) { object v = map[key]; return v == null ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture); }
        public bool GetBool(object key) { object v = map[key]; return v != null && Convert.ToBoolean(v, CultureInfo.InvariantCulture); }
        public SFSObject GetObj(object key) { return map[key] as SFSObject; }
        public ICollection Keys() { return map.Keys; }
        public int Size() { return map.Count; }
    }

    public class Room
    {
        private readonly int id;
        private readonly string name;
        private readonly Hashtable users = new Hashtable();

        public Room(int id, string name) { this.id = id; this.name = name; }
        public int GetId() { return id; }
        public string GetName() { return name; }
        public Hashtable GetUserList() { return users; }
        internal void AddUser(User u) { users[u.GetId()] = u; }
        internal void RemoveUser(int userId) { users.Remove(userId); }
    }

    public class User
    {
        private readonly int id;
        private readonly string name;

        public User(int id, string name) { this.id = id; this.name = name; }
        public int GetId() { return id; }
        public string GetName() { return name; }
    }
}
