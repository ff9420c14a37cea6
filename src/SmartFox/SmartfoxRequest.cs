// Own SmartFox requests: ISmartfoxRequest, the 2X extension request (SmartFox2XRequest) and the 1X one (SmartFox1XRequest).
using System.Collections;
using Sfs2X.Entities.Data;

namespace SmartFox
{
    public interface ISmartfoxRequest
    {
    }
}

namespace SmartFox.V2X
{
    public class SmartFox2XRequest : ISmartfoxRequest
    {
        public string Cmd { get; private set; }
        public ISFSObject Params { get; private set; }
        public int? RoomId { get; private set; }

        public static SmartFox2XRequest Create(string cmd, ISFSObject data = null)
        {
            return new SmartFox2XRequest { Cmd = cmd, Params = data ?? new SFSObject() };
        }

        // To that room's extension (-1: the room last joined) instead of the zone's.
        public SmartFox2XRequest ToRoom(int roomId)
        {
            RoomId = roomId;
            return this;
        }
    }
}

namespace SmartFox.V1X
{
    public class SmartFox1XRequest : ISmartfoxRequest
    {
        public string Extension { get; private set; }
        public string Cmd { get; private set; }
        public Hashtable Params { get; private set; }
        public string Type { get; private set; }

        public static SmartFox1XRequest AsJson(string extension, string cmd, Hashtable data)
        {
            return new SmartFox1XRequest { Extension = extension, Cmd = cmd, Params = data ?? new Hashtable(), Type = "json" };
        }

        public static SmartFox1XRequest AsObject(string extension, string cmd, Hashtable data)
        {
            return new SmartFox1XRequest { Extension = extension, Cmd = cmd, Params = data ?? new Hashtable(), Type = "xml" };
        }
    }
}
