// Own lobby web-socket controller: the lobby declares one but never creates or calls it.
namespace Valvanix.WebSocketAPI.Game
{
    public class DWLobbyWebSocketController
    {
    }
}
