/*
 * Keeps one seat's state: who sits there, their money, whether they are playing and their cards.
 * The game model, controller and view are reached through the owning model.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Valvanix.Controller.Games.CemeKeliling.View;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.CemeKeliling.Model
{
    public class KelilingSeatModel
    {
        public KelilingGameModel Model;
        public KelilingGameView View => Model.View;
        public KelilingGameController Controller => Model.Controller;
        public KelilingSeatView SeatView => View.GetSeatBySeatNo(seatNo);

        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double buyIn;
        
        public bool isPlaying;
        
        public List<DominoCardData> cards; //kartu yg di pegang user

        public bool IsMe => userId == DWGlobal.Instance.UserId;
        /// <summary>
        /// A seat is free when userId is null or empty, so clearing userId frees it.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(userId);
        

        public bool IsDealer => seatNo == Model.dealerSeatNo;

        public KelilingSeatModel(KelilingGameModel model, int seatNo)
        {
            this.Model = model;
            this.seatNo = seatNo;
            cards = new List<DominoCardData>();
        }

        public void UpdateCards(List<DominoCardData> cards)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show through cards.
            this.cards = cards;
        }
    }
}
