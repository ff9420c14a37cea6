// Own interface: what DWDominoQQApplication asks of its network controller (DWDominoQQNetworkController2X).
namespace CodeLib.Controller.Games.DominoQQ
{
    public interface DWDominoQQControllerInterface
    {
        void Joined();
        void Ping();
        void GoToLobby();
        void SendGetBalance();
        void SendTakeSeat(int seatNo, double buyIn);
        void SendStandUp();
        void SendCheckOrCall(double amount);
        void SendBetOrRaise(double amount);
        void SendFold();
        void SendTopUp(double _money);
        void SendQuickBuyIn(double amount);
        void SendBuyJackpot(double amount);
        void SendUnBuyJackpot();
        void SendChat(string message);
        void SendEmo(string emo);
        void SendRequestListRoom();
        void SendChangeRoomById(int _tableId);
    }
}
