// Own lobby controller: joins a Capsa table on SmartFox 1X (the table's room by name) and opens the game's scene.
using CodeLib.Controller;
using SmartFox;
using Valvanix.API.Response;
using Valvanix.Controller.Lobby;

public class DWCapsaLobbyController1X : DWLobbyTableController1X
{
    public DWCapsaLobbyController1X(DWLobbyController lobbyController) : base(lobbyController, SFSInterface.SFS1X, "scene_capsa")
    {
    }

    public override bool IsValidTable(DWListTableResponse.DWTableInfo model)
    {
        return model is DWListTableResponse.DWCapsaTableInfo;
    }
}
