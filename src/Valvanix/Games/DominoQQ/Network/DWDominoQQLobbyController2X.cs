// Own lobby controller: joins a DominoQQ table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.DominoQQ.Network
{
    public class DWDominoQQLobbyController2X : DWLobbyTableController2X
    {
        public DWDominoQQLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.SFS2X, "scene_dominoqq", false)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            // Game 2 has two kinds of 2X table: this game takes those of its zone (or of none); DominoQQLobbyNetworkSFS2X takes the "DominoQQ" zone.
            return model is DWListTableResponse.DWDominoQQTableInfo && (string.IsNullOrEmpty(model.ConnectionInfo.Zone) || model.ConnectionInfo.Zone == zoneName);
        }
    }
}
