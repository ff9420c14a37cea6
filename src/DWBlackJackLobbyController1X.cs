// Own lobby controller: joins a BlackJack table on SmartFox 1X (the table's room by name) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

public class DWBlackJackLobbyController1X : DWLobbyTableController1X
{
    public DWBlackJackLobbyController1X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.V1X, "scene_blackjack_portrait")
    {
    }

    public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
    {
        return model is DWListTableResponse.DWBlackJackTableInfo;
    }
}
