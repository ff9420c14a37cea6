// Own lobby controller: joins a NiuNiu table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Controller.Games.NiuNiu.Network
{
    public class NiuNiuLobbyNetwork : DWLobbyTableController2X
    {
        public NiuNiuLobbyNetwork() : base(null, SFSInterface.SFS2X, "scene_niuniu", false)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWNiuNiuTableInfo;
        }
    }
}
