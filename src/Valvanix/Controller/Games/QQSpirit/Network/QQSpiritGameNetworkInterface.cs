// Own interface: what the QQ Spirit controller and views ask of the game network (one SmartFox 2X implementation).
namespace Valvanix.Controller.Games.QQSpirit.Network
{
    public interface QQSpiritGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo);

        void SendStandUp();

        void SendOpenCards();

        void SendBet(int betAmount);

        void SendDouble(bool isDouble);

        void SendChat(string message);

        void SendEmoticon(string emo);

        void SendBuyJackpot(bool isBuy, int buyAmount);
    }
}
