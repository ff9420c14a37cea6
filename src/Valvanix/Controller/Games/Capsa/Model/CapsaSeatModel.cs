/*
 * Holds the state of one Capsa seat: its occupant, balance, bet, flags and cards. It also gives
 * shortcuts back to the owning game model, its controller and the views.
 */
using System.Collections.Generic;
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.Controller.Games.Capsa.Logic;
using Valvanix.Controller.Games.Capsa.View;
using com.kleberswf.lib.core;
using Valvanix.Manager;
using Frameworks.Casino;
using UnityEngine;

namespace Valvanix.Controller.Games.Capsa.Model
{
    public class CapsaSeatModel
    {
        public CapsaGameModel Model;
        public int seatNo;
        public string userId;
        public string nickName;
        public double balance;
        public double betAmount;
        public bool isPlaying;
        public bool isMisSet;
        public bool isReady;
        public List<STCard.STCardData> cards;
        public CapsaGameView View { get { return Model.View; } }
        public CapsaGameController Controller { get { return Model.Controller; } }
        /// <summary>
        /// Looked up on the game view by seatNo on each access.
        /// </summary>
        public CapsaSeatView SeatView { get { return View.GetSeatBySeatNo(seatNo); } }
        public bool IsMe
        {
            get { return userId == DWGlobal.Instance.UserId; }
        }

        public bool IsEmpty
        {
            // A seat counts as empty when userId is null or an empty string. Clearing userId frees
            // the seat for IsEnoughUser and HasDealer.
            get { return string.IsNullOrEmpty(userId); }
        }

        public bool IsDealer { get { return seatNo == Model.dealerSeatNo; } }

        public CapsaSeatModel(CapsaGameModel model, int seatNo)
        {
            Model = model;
            this.seatNo = seatNo;
            cards = new List<STCard.STCardData>();
        }

        public void UpdateCards(List<STCard.STCardData> cards)
        {
            // Stores the caller's list itself rather than a copy, so later changes to that list
            // show up here.
            this.cards = cards;
        }
    }
}
