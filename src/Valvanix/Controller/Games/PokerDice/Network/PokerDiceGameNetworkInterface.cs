// Own interface: what the Poker Dice controller and views ask of the game network (one SmartFox 2X implementation).
namespace Valvanix.Controller.Games.PokerDice.Network
{
    public interface PokerDiceGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo);

        void SendStandUp();

        void SendRerollDiceCards(int[] rerollIndexes, bool isReroll);

        void SendChat(string message);

        void SendEmoticon(string emo);

        void SendBuyJackpot(bool isBuy, int buyAmount);
    }
}
