// Own interface: what the DominoQQ controller and views ask of the game network (its SmartFox 2X implementation).
namespace Valvanix.Controller.Games.DominoQQ.Network
{
    public interface DominoQQGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo, double buyIn);

        void SendStandUp();

        void SendOpenCards();

        void SendBet(int betAmount);

        void SendChat(string message);

        void SendEmoticon(string emo);

        void SendBuyJackpot(bool isBuy, int buyAmount);
    }
}
