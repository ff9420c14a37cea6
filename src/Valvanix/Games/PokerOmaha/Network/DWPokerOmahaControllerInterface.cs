// Own interface: what the Omaha Application asks of its game-server controller.
namespace Valvanix.Games.PokerOmaha.Network
{
    public interface DWPokerOmahaControllerInterface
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
