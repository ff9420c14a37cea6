/*
 * Holds the client-side state of a poker dice table: its settings, whether a round is playing, the
 * pot, and a fixed set of seat models that each keep their occupant, balance, playing flag and
 * dice cards. Seats reach the controller and view through the game model, so every seat shares one
 * controller and one view. The local player and the dealer are found by scanning the seat list,
 * and a betting phase is inferred from the round flag, the dealer seat and the number of occupied
 * seats.
 */
using static Frameworks.Casino.DiceCard;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.View;
using System.Collections.Generic;

namespace Valvanix.Controller.Games.PokerDice.Model {
    public class PokerDiceGameModel {
        public PokerDiceGameController Controller;
        public PokerDiceGameView View {
            get { return Controller.View; }
        }
        public List<PokerDiceSeatModel> Seats;
        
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
        public double rerollTime;
        public double totalPot;
         
        public PokerDiceGameModel(PokerDiceGameController controller) {
            Controller = controller;
            Seats = new List<PokerDiceSeatModel>();
            // Always creates eight seats numbered 0 to 7, independent of maxPlayer, so seat
            // lookups by number only succeed within that range.
            for (int i = 0; i < 8; i++) {
                Seats.Add(new PokerDiceSeatModel(this, i));
            }
        }

        /// <summary>
        /// Matches seats against the global user id, giving null while the local user is not
        /// seated.
        /// </summary>
        public PokerDiceSeatModel Me {
            get { return GetSeatByUserId(DWGlobal.Instance.UserId); }
        }

        public PokerDiceSeatModel Dealer {
            get { return GetSeatBySeatNo(dealerSeatNo); }
        }

        public bool IsMePlaying {
            get { return Me != null && Me.isPlaying; }
        }

        /// <summary>
        /// Returns -1 as the not-seated value, so callers can test seat numbers without a null
        /// check.
        /// </summary>
        public int MeSeatNo {
            get { return Me != null ? Me.seatNo : -1; }
        }

        public PokerDiceSeatModel GetSeatByUserId(string userId) {
            foreach (var seat in Seats) {
                if (seat.userId == userId) {
                    return seat;
                }
            }
            return null;
        }

        public PokerDiceSeatModel GetSeatBySeatNo(int seatNo) {
            foreach (var seat in Seats) {
                if (seat.seatNo == seatNo) {
                    return seat;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Counts occupied seats and requires more than two, so two occupied seats give false and
        /// three give true.
        /// </summary>
        public bool IsEnoughUser() {
            var count = 0;
            for (int i = 0; i < Seats.Count; i++) {
                count += Seats[i].IsEmpty ? 0 : 1;
            }
            return count > 2;
        }

        public bool HasDealer() {
            // Relies on dealerSeatNo being one of the eight seat numbers, because the lookup
            // returns null for any other value.
            return !GetSeatBySeatNo(dealerSeatNo).IsEmpty;
        }

        public bool IsBetting() {
            // Betting is reported only between rounds, with an occupied dealer seat and enough
            // seated users.
            return !isPlaying && HasDealer() && IsEnoughUser();
        }
    }

    public class PokerDiceSeatModel {
        public PokerDiceGameModel Model;
        public PokerDiceGameView View {
            get { return Model.View; }
        }
        public PokerDiceGameController Controller {
            get { return Model.Controller; }
        }

        public PokerDiceSeatView SeatView {
            get {
                return View.GetSeatBySeatNo(seatNo);
            }
        }
        
        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double buyIn;
        public bool isPlaying;
        public List<DiceCardData> cards;

        public bool IsMe {
            get { return userId == DWGlobal.Instance.UserId; }
        }

        public bool IsEmpty {
            // A seat counts as empty when its user id is null or an empty string.
            get { return string.IsNullOrEmpty(userId); }
        }
        public bool IsDealer {
            get { return seatNo == Model.dealerSeatNo; }
        }

        public PokerDiceSeatModel(PokerDiceGameModel model, int seatNo) {
            Model = model;
            this.seatNo = seatNo;
            cards = new List<DiceCardData>();
        }

        public void UpdateCards(List<DiceCardData> cards) {
            // Replaces the list reference instead of copying, so later changes to the caller's
            // list show up in this seat.
            this.cards = cards;
        }
    }
}
