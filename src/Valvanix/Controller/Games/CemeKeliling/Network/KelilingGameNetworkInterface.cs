// Own interface: what the Ceme Keliling controller and views ask of the game network (one SmartFox 2X implementation).
namespace Valvanix.Controller.Games.CemeKeliling.Network
{
    public interface KelilingGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo, double buyIn);

        void SendStandUp();

        void SendBet(int betAmount);

        void SendOpenCards();

        void SendChat(string message);

        void SendEmoticon(string emo);

        void SendBuyJackpot(bool isBuy, int buyAmount);
    }
}
