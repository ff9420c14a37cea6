/*
 * Holds the client-side state of one Capsa table: its settings, the dealer seat number, play flags
 * and a fixed list of three seat models numbered 0 to 2. Seat lookups scan that list by user id or
 * by seat number. The Me and Dealer properties run these lookups again on each access rather than
 * caching a seat. The betting check combines the playing flag, an occupied dealer seat and a full
 * table.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.Controller.Games.Capsa.View;
using com.kleberswf.lib.core;
using Valvanix.Manager;
using Frameworks.Casino;
using UnityEngine;

namespace Valvanix.Controller.Games.Capsa.Model
{
    public class CapsaGameModel
    {
        public CapsaGameController Controller;
        public List<CapsaSeatModel> Seats;
        public CapsaGameView View { get { return Controller.View; } }
        public string tableName; // name of table
        public int period; // table period
        public int tableId; // table id
        public int betTime; // time for user to bet
        public int openTime; // time for cards opening
        public int maxPlayer; // max player on this table
        /// <summary>
        /// -1 matches no seat, so Dealer returns null and HasDealer returns false until a real seat
        /// number is set.
        /// </summary>
        public int dealerSeatNo = -1; // current dealer seat
        public double minBet; // min bet
        public double maxBet;
        public double sideBet;
        public bool isPlaying;
        public bool isBetting;
        public bool isSideBetting;

        public CapsaGameModel(CapsaGameController controller)
        {
            Controller = controller;
            Seats = new List<CapsaSeatModel>();
            for (int i = 0; i < 3; i++)
            {
                Seats.Add(new CapsaSeatModel(this, i));
            }
        }

        public CapsaSeatModel Me
        {
            get
            {
                // Returns null when the local user holds no seat, and IsMePlaying, MeSeatNo,
                // IsMeSit and IsMeDealer each check for that.
                return GetSeatByUserId(DWGlobal.Instance.UserId);
            }
        }

        public CapsaSeatModel Dealer
        {
            get
            {
                return GetSeatBySeatNo(dealerSeatNo);
            }
        }

        public bool IsMePlaying
        {
            get
            {
                return (Me != null && Me.isPlaying);
            }
        }

        public int MeSeatNo
        {
            get
            {
                return (Me != null) ? Me.seatNo : -1;
            }
        }

        public bool IsMeSit
        {
            get
            {
                return (Me != null);
            }
        }

        public bool IsMeDealer
        {
            get { return (Me != null && Me.seatNo == dealerSeatNo); }
        }

        public CapsaSeatModel GetSeatByUserId(string userId)
        {
            foreach (var seat in Seats)
            {
                // Returns the first match. A null argument matches the first seat whose userId is
                // still null.
                if (seat.userId == userId)
                {
                    return seat;
                }
            }

            return null;
        }

        public CapsaSeatModel GetSeatBySeatNo(int seatNo)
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

        public bool IsEnoughUser()
        {
            int number = 0;
            for (int i = 0; i < Seats.Count; i++)
            {
                number += Seats[i].IsEmpty ? 0 : 1;
            }
            // With three seats, this needs every seat taken. For example, two occupied seats give
            // 2, which is not greater than 2.
            return number > 2;
        }

        public bool HasDealer()
        {
            CapsaSeatModel seat = GetSeatBySeatNo(dealerSeatNo);
            return seat != null && !seat.IsEmpty;
        }

        public bool IsBetting()
        {
            // True only between rounds, with an occupied dealer seat and all seats filled.
            return !isPlaying && HasDealer() && IsEnoughUser();
        }
    }
}
