/*
 * Table-level state for a four-seat Chinese poker game: the controller link, table settings and
 * timing values, and the seat list. The constructor fills the list with one ChineseSeatModel per
 * seat, numbered 0 to 3. The player and dealer properties are derived from lookups by user id and
 * seat number. IsBetting combines the playing flag, dealer presence and seat occupancy.
 */
using Valvanix.Controller.Games.Chinese.Controller;
using Valvanix.Controller.Games.Chinese.View;
using Valvanix.Controller.Lobby;
using Valvanix.Manager;
using System.Collections.Generic;
using UnityEngine;

namespace Valvanix.Controller.Games.Chinese.Model
{
	public class ChineseGameModel
	{
		public ChineseGameController Controller;
		/// <summary>
		/// View forwards to Controller, so it needs the controller passed to the constructor to be
		/// non-null.
		/// </summary>
		public ChineseGameView View { get { return Controller.View; } }
        public List<ChineseSeatModel> Seats;
        public string tableName;
        public int period;
        public int tableId;
        public int betTime, openTime;
        public int maxPlayer;
        /// <summary>
        /// -1 matches no seat number, so Dealer is null and HasDealer is false until a dealer seat
        /// is set.
        /// </summary>
        public int dealerSeatNo = -1;
        public double minBet, maxBet;
        public bool isPlaying, isBetting;
        public float prepareStartTime;

        public ChineseGameModel (ChineseGameController controller)
		{
			this.Controller = controller;
            Seats = new List<ChineseSeatModel>();
            for(int i = 0; i < 4; i++)
            {
                Seats.Add(new ChineseSeatModel(this, i));
            }
        }

        /// <summary>
        /// Resets per-hand data on every seat but keeps each seat's occupant and balance.
        /// </summary>
        public void ClearHand()
        {
            foreach (ChineseSeatModel model in Seats)
            {
                model.ClearHand();
            }
        }
        // Getter
        public ChineseSeatModel Me { get { return GetSeatByUserId(DWGlobal.Instance.UserId); } }
        public ChineseSeatModel Dealer { get { return GetSeatBySeatNo(dealerSeatNo); } }
        /// <summary>
        /// Each of these properties repeats the user-id search through Me.
        /// </summary>
        public bool IsMePlaying { get { return (Me != null) && Me.isPlaying; } }
        public int MeSeatNo { get { return (Me != null) ? Me.seatNo : -1; } }
        public bool IsMeSit { get { return (Me != null); } }
        public bool IsMeDealer { get { return Me != null && Me.seatNo == dealerSeatNo; } }

        /// <summary>
        /// Returns the first seat whose userId equals the argument. A never-occupied seat has a
        /// null userId, so passing null can match that seat.
        /// </summary>
        public ChineseSeatModel GetSeatByUserId(string userId)
        {
            foreach (ChineseSeatModel seat in Seats)
                {
                if (seat.userId == userId)
                {
                    return seat;
                }
            }
            return null;
        }

        public ChineseSeatModel GetSeatBySeatNo(int seatNo)
        {
            foreach (ChineseSeatModel seat in Seats)
            {
                if (seat.seatNo == seatNo)
                {
                    return seat;
                }
            }
            return null;
        }

        /// <summary>
        /// Needs more than two occupied seats, so at least three of the four. For example, two
        /// seated players give false and three give true.
        /// </summary>
        public bool IsEnoughUser()
        {
            int count = 0;
            for (int i = 0; i < Seats.Count; i++)
            {
                count += (Seats[i].IsEmpty) ? 0 : 1;
            }

            return count > 2;
        }

        /// <summary>
        /// The dealer seat must exist and must also have an occupant.
        /// </summary>
        public bool HasDealer()
        {
            ChineseSeatModel dealer = GetSeatBySeatNo(dealerSeatNo);
            return dealer != null && !dealer.IsEmpty;
        }

        /// <summary>
        /// True only when no hand is in progress, a seated dealer exists and at least three seats
        /// are occupied.
        /// </summary>
        public bool IsBetting()
        {
            return !isPlaying && HasDealer() && IsEnoughUser();
        }
    }
}
