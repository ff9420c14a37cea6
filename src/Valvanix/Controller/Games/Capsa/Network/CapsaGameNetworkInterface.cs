// Own interface: what the Capsa controller and views ask of the game network (one SmartFox 2X implementation).
using System.Collections.Generic;
using static Frameworks.Casino.STCard;

namespace Valvanix.Controller.Games.Capsa.Network
{
    public interface CapsaGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo);

        void SendStandUp();

        void SendBet(int betAmount);

        void SendAskSideBet(string challengerId);

        void SendAnswerSideBet(string challengerId, bool accept);

        void SendPreApplyCards(List<STCardData> datas);

        void SendApplyCards(List<STCardData> datas);

        void SendAutoFill();

        void SendChat(string message);

        void SendEmoticon(string emo);
    }
}
