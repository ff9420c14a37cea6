// Own interface: what the All-In Application asks of its game-server controller.
namespace Valvanix.Games.PokerAllIn.Network
{
    public interface DWPokerAllInControllerInterface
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
        void SendPlay();
        void SendCheckOrCall(int amount = 0);
        void SendAllIn();
        void SendFold();
    }
}
