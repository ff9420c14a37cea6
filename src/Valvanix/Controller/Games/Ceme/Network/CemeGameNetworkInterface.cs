// Own interface: what the Ceme controller and views ask of the game network (SmartFox 1X and 2X implementations).
namespace Valvanix.Controller.Games.Ceme.Network
{
    public interface CemeGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo);

        void SendStandUp();

        void SendBet(int betAmount);

        void SendOpenCards();

        void SendBuyJackpot(bool isBuy, int buyAmount);

        void SendChat(string message);

        void SendEmoticon(string emo);
    }
}
