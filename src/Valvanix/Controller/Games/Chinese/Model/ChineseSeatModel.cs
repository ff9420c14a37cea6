/*
 * Per-seat state: the occupant's identity and balance, bet and hand-progress flags, and the
 * current cards. View, Controller and SeatView are reached through the owning ChineseGameModel.
 * ClearHand resets only hand data between rounds, while ClearView also removes the occupant, which
 * makes IsEmpty true.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.Chinese.Controller;
using UnityEngine;
using Valvanix.Manager;
using Valvanix.Controller.Games.Chinese.View;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.Chinese.Model
{
	public class ChineseSeatModel
	{
		public ChineseGameModel Model;
        public ChineseGameView View { get { return Model.View; } }
		public ChineseGameController Controller { get { return Model.Controller; } }
        /// <summary>
        /// The seat view is looked up by seatNo on each access rather than stored.
        /// </summary>
        public ChineseSeatView SeatView { get { return View.GetSeatBySeatNo(seatNo); } }
        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double betAmount;
        public bool isPlaying;
        public bool isMisSet;
        public bool isReady;
        public bool hasNatural;
        public bool IsMe { get { return userId == DWGlobal.Instance.UserId; } }
        /// <summary>
        /// Both the initial null userId and ClearView's string.Empty count as empty.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(userId); } }
        public bool IsDealer { get { return seatNo == Model.dealerSeatNo; } }
        public List<STCard.STCardData> cards;
        public bool isSwapCard;
        public ChineseSeatModel(ChineseGameModel model, int seatNo)
        {
            this.Model = model;
            this.seatNo = seatNo;
            cards = new List<STCard.STCardData>();
        }
        /// <summary>
        /// Stores the caller's list reference without copying, so later changes the caller makes to
        /// that list show up here.
        /// </summary>
        public void UpdateCards(List<STCard.STCardData> cards)
        {
            this.cards = cards;
        }
        public void ClearHand()
        {
            betAmount = 0;
            isSwapCard = false;
            isPlaying = false;
            isMisSet = false;
            isReady = false;
            hasNatural = false;
            // A new list is assigned instead of clearing the old one, so a list handed in through
            // UpdateCards is not emptied.
            cards = new List<STCard.STCardData>();
        }

        public void ClearView()
        {
            userId = string.Empty;
            nickName = string.Empty;
            balance = 0;
            betAmount = 0;
            isSwapCard = false;
            isPlaying = false;
            isMisSet = false;
            isReady = false;
            hasNatural = false;
            cards = new List<STCard.STCardData>();
        }
	}
}
