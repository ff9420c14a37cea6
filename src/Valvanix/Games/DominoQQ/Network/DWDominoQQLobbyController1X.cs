// Own lobby controller: joins a DominoQQ table on SmartFox 1X (the table's room by name) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.DominoQQ.Network
{
    public class DWDominoQQLobbyController1X : DWLobbyTableController1X
    {
        public DWDominoQQLobbyController1X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.SFS1X, "scene_dominoqq")
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWDominoQQTableInfo;
        }
    }
}
