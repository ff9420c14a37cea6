// Own lobby controller: joins an All-In poker table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.PokerAllIn.Network
{
    public class DWPokerAllInLobbyController2X : DWLobbyTableController2X
    {
        public DWPokerAllInLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V2X, "scene_poker_allin", true)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWPokerAllInTableInfo;
        }
    }
}
