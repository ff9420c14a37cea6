// Own lobby controller: joins a Super Ten table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.SuperTen.Network
{
    public class DWSuperTenLobbyController2X : DWLobbyTableController2X
    {
        public DWSuperTenLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V2X, "scene_superten", true)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWSuperTenTableInfo;
        }
    }
}
