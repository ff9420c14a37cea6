// Own lobby controller: joins a Texas Hold'em table on SmartFox 1X (the table's room by name) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.PokerHoldem.Network
{
    public class DWPokerHoldemLobbyController1X : DWLobbyTableController1X
    {
        public DWPokerHoldemLobbyController1X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V1X, "scene_poker_holdem")
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWPokerHoldemTableInfo;
        }
    }
}
