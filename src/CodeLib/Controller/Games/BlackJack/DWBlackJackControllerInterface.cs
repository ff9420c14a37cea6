// Own interface: what DWBlackJackApplication asks of its network controller (DWBlackJackNetworkController2X).
using System.Collections;

namespace CodeLib.Controller.Games.BlackJack
{
    public interface DWBlackJackControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        IEnumerator JoinNewRoom(string roomName, int roomId);
        void SendEmotion(string emo);
        void SendDisplayRoomList();
        void SendJackpot(int _seatId, int jp);
        void SendRequestSeat(string _userId, int _seatId, double _balance = 0);
        void SendBuyIn(string _userId, int _seatId, double _buyAmount);
        void SendHit(int _seatId);
        void SendStand(int _seatId);
        void SendDouble(int _seatId);
        void SendSplit(int _seatId);
        void SendSurrender(int _seatId);
        void SendInSurance(int _seatId);
        void SendStandUp(int _seatId, string _sessionId);
        void SendChat(string chatMessage);
    }
}
