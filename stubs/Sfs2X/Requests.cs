// Stand-in for the SmartFox 2X client's Sfs2X.Requests (carried out by the in-process GameServer).
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public abstract class BaseRequest : IRequest
    {
        internal abstract void Execute(SmartFox sfs);
    }

    public class LoginRequest : BaseRequest
    {
        private readonly string userName, zoneName;
        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null) { this.userName = userName; this.zoneName = zoneName; }
        internal override void Execute(SmartFox sfs) { sfs.DoLogin(userName, zoneName ?? sfs.Config.Zone); }
    }

    public class LogoutRequest : BaseRequest
    {
        internal override void Execute(SmartFox sfs) { sfs.DoLogout(); }
    }

    public class JoinRoomRequest : BaseRequest
    {
        private readonly object id;
        private readonly int? roomIdToLeave;
        public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null, bool asSpect = false) { this.id = id; this.roomIdToLeave = roomIdToLeave; }
        internal override void Execute(SmartFox sfs) { sfs.DoJoin(id, roomIdToLeave); }
    }

    public class LeaveRoomRequest : BaseRequest
    {
        private readonly Room room;
        public LeaveRoomRequest(Room theRoom = null) { room = theRoom; }
        internal override void Execute(SmartFox sfs) { sfs.DoLeave(room ?? sfs.LastJoinedRoom); }
    }

    public class ExtensionRequest : BaseRequest
    {
        private readonly string cmd;
        private readonly ISFSObject parameters;
        public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null, bool useUDP = false) { cmd = extCmd; this.parameters = parameters; }
        internal override void Execute(SmartFox sfs)
        {
            GameServer.Record("sfs2x", "ext", cmd, parameters == null ? "{}" : parameters.ToJson());
            // As the game server's extension does: a table join puts the user in that table's room.
            if (cmd == "joinRoomByTableId" && parameters != null && parameters.ContainsKey("tableId")) sfs.DoJoin(parameters.GetInt("tableId"), null);
        }
    }

    public class PublicMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly ISFSObject parameters;
        private readonly Room room;
        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null) { this.message = message; this.parameters = parameters; room = targetRoom; }
        internal override void Execute(SmartFox sfs) { sfs.DoPublicMessage(message, parameters, room ?? sfs.LastJoinedRoom); }
    }
}
