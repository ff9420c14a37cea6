// Own interface: what the Hold'em Application asks of its game-server controller (1X or 2X).
namespace Valvanix.Games.PokerHoldem.Network
{
    public interface DWPokerHoldemControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendChat(string message);
        void SendQuickBuyIn(double amount);
        void SendStandUp();
        void SendTakeSeat(int seatNo, double buyIn);
        void SendTopUp(double amount);
        void SendCheckBalance();
        void SendBuyJackpot(double amount);
        void SendUnBuyJackpot();
        void SendCheckOrCall(int amount = 0);
        void SendBetOrRaise(double amount);
        void SendFold();
    }
}
