// Own interface: what CCCWApplication asks of its Casino War network controller (DWCWNetworkController1X or 2X).
namespace Valvanix.Games.Casinowar.Network
{
    public interface DWCWControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendTakeSeat(int seatNo);
        void SendStandUp();
        void SendWarOrSurrender(string act);
        void SendBetOrTieBet(int betAmount, int tieBetAmount);
        void SendChat(string message);
    }
}
