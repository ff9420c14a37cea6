// Own model of a NiuNiu table: room settings, dealer, betting/playing state, the user's balance and the seats.
using System.Collections.Generic;
using Valvanix.Controller.Games.NiuNiu.Controller;

namespace Valvanix.Controller.Games.NiuNiu.Model
{
    public class NiuNiuGameModel
    {
        // as many seats as the log colours of NiuNiuGameNetwork.GetColorName
        public const int MAX_SEAT = 8;

        public NiuNiuGameController Controller;
        public List<NiuNiuSeatModel> seats;
        public string roomName;
        public double minBet;
        public double maxBet;
        public double minPlayerBalance;
        public double minDealerBalance;
        public int dealerSeatNo = -1;
        public int maxPlayer;
        public int betTime;
        public bool isPlaying;
        public bool isBetting;
        public double meBalance;

        public NiuNiuGameModel(NiuNiuGameController controller)
        {
            Controller = controller;
            meBalance = DWGlobal.Instance.Balance;
            seats = new List<NiuNiuSeatModel>();
            for (int i = 0; i < MAX_SEAT; i++)
            {
                seats.Add(new NiuNiuSeatModel(i));
            }
        }

        public NiuNiuSeatModel Me
        {
            get { return GetSeatByUserId(DWGlobal.Instance.UserId); }
        }

        public bool IsMeSit
        {
            get { return Me != null; }
        }

        public bool IsMePlaying
        {
            get { return Me != null && Me.isPlaying; }
        }

        public bool IsMeDealer
        {
            get { return Me != null && Me.seatNo == dealerSeatNo; }
        }

        public NiuNiuSeatModel GetSeatBySeatNo(int seatNo)
        {
            foreach (var seat in seats)
            {
                if (seat.seatNo == seatNo)
                {
                    return seat;
                }
            }
            return null;
        }

        public NiuNiuSeatModel GetSeatByUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return null;

            foreach (var seat in seats)
            {
                if (seat.userId == userId)
                {
                    return seat;
                }
            }
            return null;
        }

        public void ClearView()
        {
            isPlaying = false;
            isBetting = false;
            foreach (var seat in seats)
            {
                seat.userId = string.Empty;
                seat.balance = 0;
                seat.ClearHand();
            }
        }

        public void ClearHand()
        {
            isPlaying = false;
            foreach (var seat in seats)
            {
                seat.ClearHand();
            }
        }
    }
}
