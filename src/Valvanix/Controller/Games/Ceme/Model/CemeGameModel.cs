/*
 * Holds the table state for a Ceme game: eight seat models built in the constructor, table
 * settings copied from server responses, and lookups that find a seat by user id or by seat
 * number. Me and Dealer are recomputed on every read by scanning Seats, so they follow whatever
 * userId and dealerSeatNo hold at that moment. IsBetting combines these checks to decide whether a
 * betting round can start.
 */
using System.Collections.Generic;
using static Frameworks.Casino.DominoCard;
using LitJson;
using UnityEngine;
using Valvanix.Controller.Games.Ceme.Controller;
using Valvanix.Controller.Games.Ceme.View;

namespace Valvanix.Controller.Games.Ceme.Model
{
    public class CemeGameModel
    {
        public CemeGameController Controller;
        public CemeGameView View => Controller.View;

        public List<CemeSeatModel> Seats;
        
        // helper prop
        public CemeSeatModel Me => GetSeatByUserId(DWGlobal.Instance.UserId);
        public CemeSeatModel Dealer => GetSeatBySeatNo(dealerSeatNo);
        public bool IsMePlaying => Me != null ? Me.isPlaying : false;

        // from response params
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
        
        public CemeGameModel(CemeGameController controller)
        {
            this.Controller = controller;
            Seats = new List<CemeSeatModel>();

            // Seat numbers 0 to 7 come from the loop index, so GetSeatBySeatNo returns null for
            // any other number.
            for (int i = 0; i < 8; i++)
            {
                Seats.Add(new CemeSeatModel(this, i));
            }
        }

        public int MeSeatNo => Me != null ? Me.seatNo : -1;

        public CemeSeatModel GetSeatByUserId(string userId)
        {
            foreach (var seat in Seats)
            {
                // If two seats carry the same user id, the first one in list order is returned.
                if(seat.userId == userId)
                {
                    return seat;
                }
            }

            return null;
        }

        public CemeSeatModel GetSeatBySeatNo(int seatNo)
        {
            foreach (var seat in Seats)
            {
                if(seat.seatNo == seatNo)
                {
                    return seat;
                }
            }
            
            return null;
        }

        public bool IsEnoughUser()
        {
            int count = 0;
            for (int i = 0; i < Seats.Count; i++)
            {
                count += Seats[i].IsEmpty ? 0 : 1;
            }
            // At least three occupied seats are required; two seated users give a count of 2 and
            // false.
            return count > 2;
        }

        public bool HasDealer()
        {
            return Dealer != null && !Dealer.IsEmpty;
        }

        public bool IsBetting() 
        {
            return !isPlaying && HasDealer() && IsEnoughUser();
        }
    }
}
