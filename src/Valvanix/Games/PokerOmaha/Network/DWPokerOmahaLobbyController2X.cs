// Own lobby controller: joins an Omaha poker table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.PokerOmaha.Network
{
    public class DWPokerOmahaLobbyController2X : DWLobbyTableController2X
    {
        public DWPokerOmahaLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V2X, "scene_poker_omaha", true)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWPokerOmahaTableInfo;
        }
    }
}
