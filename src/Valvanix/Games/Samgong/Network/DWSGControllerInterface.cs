// Own interface: what CCSGApplication asks of its Samgong game network.
namespace Valvanix.Games.Samgong.Network
{
    public interface DWSGControllerInterface
    {
        void Joined();
        void Ping();
        void SendTakeSeat(int seatNo, double buyIn);
        void SendStandUp();
        void SendBet(int betAmount);
        void SendOpenCard();
        void GoToLobby();
    }
}
