// Own interface: what the Chinese controller and views ask of the game network (one SmartFox 2X implementation).
using System.Collections.Generic;
using static Frameworks.Casino.STCard;

namespace Valvanix.Controller.Games.Chinese.Network
{
    public interface ChineseGameNetworkInterface
    {
        void Joined();

        void Ping();

        void GoToLobby();

        void SendTakeSeat(int seatNo);

        void SendStandUp();

        void SendBet(int betAmount);

        void SendPreApplyCards(List<STCardData> datas);

        void SendApplyCards(List<STCardData> datas, bool isNatural);

        void SendAutoFill();

        void RequestSwapCards(bool isSwapCard, List<STCardData> cards);

        void SendChat(string message);

        void SendEmoticon(string emo);

        void SendBuyJackpot(bool isBuy, int buyAmount);
    }
}
