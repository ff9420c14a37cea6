// Own lobby controller: joins a Texas Hold'em table on SmartFox 2X (joinRoomByTableId) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

namespace Valvanix.Games.PokerHoldem.Network
{
    public class DWPokerHoldemLobbyController2X : DWLobbyTableController2X
    {
        public DWPokerHoldemLobbyController2X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V2X, "scene_poker_holdem", true)
        {
        }

        public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
        {
            return model is DWListTableResponse.DWPokerHoldemTableInfo;
        }
    }
}
