// Stand-in for the SmartFox 2X client's rooms, users and variables (library not available here).
using System.Collections.Generic;

namespace Sfs2X.Entities
{
    public interface Room
    {
        int Id { get; }
        string Name { get; }
        bool IsJoined { get; set; }
        bool IsGame { get; }
        int UserCount { get; }
        List<User> UserList { get; }
    }

    public class SFSRoom : Room
    {
        public SFSRoom(int id, string name) { Id = id; Name = name; UserList = new List<User>(); }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsJoined { get; set; }
        public bool IsGame { get { return true; } }
        public int UserCount { get { return UserList.Count; } }
        public List<User> UserList { get; private set; }
    }

    public interface User
    {
        int Id { get; }
        string Name { get; }
        bool IsItMe { get; }
    }

    public class SFSUser : User
    {
        public SFSUser(int id, string name, bool isItMe) { Id = id; Name = name; IsItMe = isItMe; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsItMe { get; private set; }
    }
}

namespace Sfs2X.Entities.Variables
{
    public interface UserVariable
    {
        string Name { get; }
        object Value { get; }
    }

    public interface RoomVariable : UserVariable { }

    public class SFSUserVariable : UserVariable
    {
        public SFSUserVariable(string name, object val) { Name = name; Value = val; }
        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public class SFSRoomVariable : SFSUserVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object val) : base(name, val) { }
    }
}
