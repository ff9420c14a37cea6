// Own lobby network: what the lobby asks of each game's lobby controller (one per game and protocol).
using Valvanix.API.Response;

namespace Valvanix.Controller.Lobby
{
    public interface DWLobbyControllerInterface
    {
        void Ping();
        void JoinTable(DWListTableResponse.DWTableInfo table);
        void OnDestroy();
    }
}
