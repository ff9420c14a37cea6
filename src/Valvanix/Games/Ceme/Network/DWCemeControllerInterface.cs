// Own interface: what the Ceme scene's root (CCCemeApplication) asks of its 1X or 2X game network.
using Valvanix.API.Response;

namespace Valvanix.Games.Ceme.Network
{
    public interface DWCemeControllerInterface
    {
        DWListTableResponse.DWCemeTableInfo TableInfo { get; set; }
        void Joined();
        void Ping();
        void SendTakeSeat(int seatNo);
        void SendStandUp();
        void SendOpenCard();
        void SendBet(int betAmount);
        void SendChat(string message);
        void SendBuyJackPot(int idxJackpot, int seatNo);
        void GoToLobby();
    }
}
