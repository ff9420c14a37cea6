// Own interface: what the Poker NiuNiu Application asks of its game-server controller.
using System.Collections.Generic;
using static Frameworks.Casino.STCard;

namespace Valvanix.Games.PokerNiuNiu.Network
{
    public interface DWPokerNiuNiuControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendChat(string message);
        void SendEmo(string emo);
        void SendTakeSeat(int seatNo, double buyIn);
        void SendStandUp();
        void SendMultiplier(int multiplier);
        void SendBet(double amount);
        void SendArrange(List<STCardData> cards);
        void SendBuyJackpot(double amount);
        void SendUnBuyJackpot();
    }
}
