// Own interface: what CCCKApplication asks of its Ceme Keliling game network (1X, 2X or DWKeliling 2X).
namespace Valvanix.Games.CK.Network
{
    public interface DWCKControllerInterface
    {
        void Joined();
        void Ping();
        void SendTakeSeat(int seatNo, double buyIn);
        void SendStandUp();
        void SendOpenCard();
        void SendBet(int betAmount);
        void SendChat(string message);
        void SendEmoticon(string emo);
        void SendBuyJackPot(int idxJackpot, int seatNo);
        void GoToLobby();
    }
}
