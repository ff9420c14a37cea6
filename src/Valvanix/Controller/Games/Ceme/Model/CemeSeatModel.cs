/*
 * Models one seat: its number, occupant, money and cards, with properties that reach the owning
 * game model, its view and controller and derive whether the seat is empty, the local user's, or
 * the dealer's.
 */
using System.Collections.Generic;
using Valvanix.API.Response;
using Valvanix.Controller.Games.Ceme.View;
using Valvanix.Controller.Games.Ceme.Controller;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.Ceme.Model
{
    public class CemeSeatModel
    {
        public CemeGameModel Model;
        public CemeGameView View => this.Model.View;
        public CemeGameController Controller => this.Model.Controller;
        public CemeSeatView SeatView => this.View.GetSeatBySeatNo(seatNo);
        public bool IsMe => userId == DWGlobal.Instance.UserId;
        /// <summary>
        /// Emptiness depends only on userId, so a seat is vacated by clearing userId.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(userId);
        public bool IsDealer => seatNo == Model.dealerSeatNo;

        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double buyIn;
        public List<DominoCardData> cards;
        public bool isPlaying;

        public CemeSeatModel(CemeGameModel model, int seatNo)
        {
            this.Model = model;
            this.seatNo = seatNo;
            this.cards = new System.Collections.Generic.List<DominoCardData>();
        }

        public void UpdateCards(List<DominoCardData> cards)
        {
            // Stores the caller's list reference without copying it, so later changes to that list
            // show through here.
            this.cards = cards;
        }
    }
}
