/*
 * Holds the state of one table: settings, the dealer seat number, a playing flag, and a fixed list
 * of seat models made in the constructor. Me and Dealer are worked out on each access by scanning
 * the seats, so they return null when the local user holds no seat or no seat matches
 * dealerSeatNo. IsBetting joins the playing flag with HasDealer and IsEnoughUser.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.CemeKeliling.View;

namespace Valvanix.Controller.Games.CemeKeliling.Model
{
    public class KelilingGameModel
    {
        public KelilingGameController Controller;
        public KelilingGameView View => Controller.View;
        public List<KelilingSeatModel> Seats;
        
        public string tableName;
        public int period;
        public int tableId;
        public int betTime;
        public int openTime;

        public int maxPlayer;
        public int dealerSeatNo;
        
        public double minBuy;
        public double maxBuy;
        public double minBet;
        public double maxBet;

        public bool isPlaying;

        public KelilingGameModel(KelilingGameController controller)
        {
            this.Controller = controller;
            Seats = new List<KelilingSeatModel>();
            // Always eight seats, numbered 0 to 7, whatever maxPlayer holds.
            for (int i = 0; i < 8; i++)
            {
                var data = new KelilingSeatModel(this, i);
                Seats.Add(data);
            }
        }

        public KelilingSeatModel Me => GetSeatByUserId(DWGlobal.Instance.UserId);
        
        public KelilingSeatModel Dealer => GetSeatBySeatNo(dealerSeatNo);

        public bool IsMePlaying => Me != null && Me.isPlaying;

        /// <summary>
        /// A null userId matches the first seat whose userId is still null.
        /// </summary>
        public KelilingSeatModel GetSeatByUserId(string userId)
        {
            foreach (var seat in Seats)
            {
                if (seat.userId == userId)
                    return seat;
            }
            
            return null;
        }
        public KelilingSeatModel GetSeatBySeatNo(int seatNo)
        {
            foreach (var seat in Seats)
            {
                if (seat.seatNo == seatNo)
                    return seat;
            }
            
            return null;
        }
        
        public bool IsEnoughUser()
        {
            var numUser = 0;
            for (var i = 0; i < Seats.Count; i++)
            {
                numUser += Seats[i].IsEmpty ? 0 : 1;
            }
            
            // Needs at least three occupied seats: two seated players gives false, three gives
            // true.
            return numUser > 2;
        }

        public bool HasDealer()
        {
            // Dealer is null when dealerSeatNo lies outside 0 to 7.
            return Dealer != null && !Dealer.IsEmpty;
        }

        public bool IsBetting()
        {
            return !isPlaying && HasDealer() && IsEnoughUser();
        }
    }
}
