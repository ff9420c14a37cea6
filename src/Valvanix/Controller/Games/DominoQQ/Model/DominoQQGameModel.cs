/*
 * Holds the table state for one DominoQQ game: room settings, the dealer seat, the playing flag,
 * and a fixed list of seat models. The controller writes these fields as server messages arrive.
 * The lookups and the betting checks here are read by the controller and views to decide what to
 * show. Seat models reach the view through the View property, which follows the controller.
 */
#region

using System.Collections.Generic;

#endregion

namespace Valvanix.Controller.Games.DominoQQ.Model
{
    public class DominoQQGameModel
    {
        public Valvanix.Controller.Games.DominoQQ.Controller.DominoQQGameController Controller;
        
        public List<DominoQQSeatModel> Seats;

        public Valvanix.Controller.Games.DominoQQ.View.DominoQQGameView View
        {
            get { return Controller.View; }
        }

        public DominoQQGameModel(Valvanix.Controller.Games.DominoQQ.Controller.DominoQQGameController controller)
        {
            Controller = controller;

            // Eight seats, numbered 0 to 7, are always created no matmatter what maxPlayer holds,
            // so seat lookups by number never depend on the room info.
            Seats = new List<DominoQQSeatModel>();
            for (var i = 0; i < 8; i++)
            {
                Seats.Add(new DominoQQSeatModel(this, i));
            }
        }

        #region Common

        /// <summary>
        /// Found again on every read by matching the global user id; null while the local user is
        /// not seated.
        /// </summary>
        public DominoQQSeatModel Me
        {
            get { return GetSeatByUserId(DWGlobal.Instance.UserId); }
        }

        /// <summary>
        /// Null when dealerSeatNo matches no seat, as with -1. The returned seat may still be
        /// empty; HasDealer also checks that.
        /// </summary>
        public DominoQQSeatModel Dealer
        {
            get { return GetSeatBySeatNo(dealerSeatNo); }
        }

        public bool IsMePlaying
        {
            get { return Me != null && Me.isPlaying; }
        }

        public DominoQQSeatModel GetSeatByUserId(string userId)
        {
            foreach (var seat in Seats)
            {
                if (seat.userId == userId)
                {
                    return seat;
                }
            }
            return null;
        }

        public DominoQQSeatModel GetSeatBySeatNo(int seatNo)
        {
            foreach (var seat in Seats)
            {
                if (seat.seatNo == seatNo)
                {
                    return seat;
                }
            }
            return null;
        }

        /// <summary>
        /// Needs more than two occupied seats. A dealer plus two players gives 3, which is enough;
        /// two seated users are not.
        /// </summary>
        public bool IsEnoughUser()
        {
            var seatedUserCount = 0;
            for (var i = 0; i < Seats.Count; i++)
            {
                seatedUserCount += Seats[i].IsEmpty ? 0 : 1;
            }
            return seatedUserCount > 2;
        }

        public bool HasDealer()
        {
            var dealer = GetSeatBySeatNo(dealerSeatNo);
            return dealer != null && !dealer.IsEmpty;
        }

        /// <summary>
        /// Betting is open only between games, with an occupied dealer seat and at least three
        /// seated users.
        /// </summary>
        public bool IsBetting()
        {
            return !isPlaying && HasDealer() && IsEnoughUser();
        }

        #endregion

        #region Attribute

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

        #endregion
    }
}
