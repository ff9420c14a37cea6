// Own interface: what DWCapsaApplication asks of its network controller (DWCapsaNetworkController2X).
using System.Collections.Generic;
using static Frameworks.Casino.STCard;

namespace CodeLib.Controller.Games.Capsa
{
    public interface DWCapsaControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendTakeSeat(int seatNo);
        void SendStandUp();
        void SendBet(double amount);
        void SendAskSideBet(string answerUserId);
        void SendAnswerSideBet(string askUserId, bool accept);
        void SendPreApplyCards(List<STCardData> cards);
        void SendApplyCards(List<STCardData> cards);
        void SendChat(string message);
    }
}
