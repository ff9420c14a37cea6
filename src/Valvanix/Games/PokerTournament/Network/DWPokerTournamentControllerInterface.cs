// Own interface: what the tournament poker table's Application asks of its game-server controller.
namespace Valvanix.Games.PokerTournament.Network
{
    public interface DWPokerTournamentControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendChat(string message);
        void SendStandUp();
        void SendTakeSeat(int seatNo, double buyIn);
        void SendTopUp(double amount);
        void SendCheckBalance();
        void SendBuyJackpot(double amount);
        void SendUnBuyJackpot();
        void SendCheckOrCall(int amount = 0);
        void SendBetOrRaise(double amount);
        void SendFold();
        void SendSitOut(bool sitOut);
    }
}
