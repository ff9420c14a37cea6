// Own interface: what the Razz Application asks of its game-server controller.
namespace Valvanix.Games.PokerRazz.Network
{
    public interface DWPokerRazzControllerInterface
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
        void SendCheck();
        void SendCall();
        void SendBet();
        void SendRaise();
        void SendAllIn();
        void SendFold();
        void Send_BRING_IN();
        void Send_COMPLETE();
    }
}
