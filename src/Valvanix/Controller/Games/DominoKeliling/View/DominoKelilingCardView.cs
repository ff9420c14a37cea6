/*
 * Shows the local player's domino cards and a single flippable card. DealMeCards stores the dealt
 * data and marks every hand card as a dummy; each hand-card button then reveals the card at its
 * own index. UpdateCards loads a list for the flip card, and each flip click plays the flip
 * animation and steps through that list in a loop. InitTrans has to run first, since it fetches
 * the widgets and binds their buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using CodeLib;
using Frameworks.MVC;
using Frameworks.Casino;
using Frameworks.MVC.UI;
using Valvanix.Controller.Games.DominoKeliling.Model;
using Valvanix.Controller.Games.DominoKeliling.Network;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using static Frameworks.Casino.DominoCard;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingCardView : UnityTransform
    {
        public DominoKelilingGameView View;
        public Transform panelContent;
        public Button btnFlipCard;
        public Button btnOpenCard;
        public DominoCard backCard;
        public Transform backCardDrag;
        public Animator animFlipCard;
        public List<DominoCardData> meCardsData;
        public List<DominoCard> meCards;
        public Button[] meCardsBtn;

        public DominoKelilingGameController Controller { get { return View.Controller; } }
        public DominoKelilingGameNetworkInterface Network { get { return View.Controller.Network; } }

        /// <summary>
        /// Index into flipCards of the card shown on backCard. It wraps back to 0 after the last
        /// entry.
        /// </summary>
        private int flipCardIndex = 0;
        private List<DominoCardData> flipCards = new List<DominoCardData>();
        public DominoKelilingCardView(DominoKelilingGameView view, Transform transform) : base(transform)
        {
            View = view;
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var serializedViews = transform.GetComponent<ViewSerializableContainer>();
            panelContent = serializedViews.GetItemComponent<Transform>("panelContent");
            btnFlipCard = serializedViews.GetItemComponent<Button>("btnFlipCard");
            btnOpenCard = serializedViews.GetItemComponent<Button>("btnOpenCard");
            backCard = serializedViews.GetItemComponent<DominoCard>("backCard");
            animFlipCard = serializedViews.GetItemComponent<Animator>("animFlipCard");
            backCardDrag = serializedViews.GetItemComponent<Transform>("backCardDrag");
            meCards = new List<DominoCard>(serializedViews.GetItemsComponent<DominoCard>("meCards"));
            meCardsBtn = serializedViews.GetItemsComponent<Button>("meCardsBtn");
            for (int i = 0; i < meCardsBtn.Length; i++)
            {
                // Local copy so each listener reveals its own card index.
                var index = i;
                meCardsBtn[i].onClick.AddListener(() => OnMeCardBtnClicked(index));
            }
            btnFlipCard.onClick.AddListener(OnFlipCardClicked);
            btnOpenCard.onClick.AddListener(OnOpenCardsClicked);
        }
        public void OnMeCardBtnClicked(int index)
        {
            ShowMeCardsWithIndex(index);
        }
        /// <summary>
        /// Moves the drag object onto the flip card's local position. Show calls this before
        /// activating the panel.
        /// </summary>
        public void RefreshCardDrag()
        {
            backCardDrag.localPosition = backCard.transform.localPosition;
        }
        public void Show()
        {
            RefreshCardDrag();
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            ClearHand();
        }
        /// <summary>
        /// Resets only the flip index. flipCards and meCardsData stay until they are replaced.
        /// </summary>
        public void ClearHand()
        {
            gameObject.SetActive(false);
            flipCardIndex = 0;
        }
        public void ClearView()
        {
            gameObject.SetActive(false);
            flipCardIndex = 0;
        }
        public void UpdateCards(List<DominoCardData> cards)
        {
            // Null becomes an empty list. With an empty list, the index and the shown card are
            // left as they were.
            flipCards = cards ?? new List<DominoCardData>();
            if (flipCards.Count > 0)
            {
                flipCardIndex = 0;
                backCard.IsDummy = false;
                backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            }
        }
        public void DealMeCards(List<DominoCardData> cards)
        {
            meCardsData = cards;
            ResetAllMeCards();
            gameObject.SetActive(true);
        }
        /// <summary>
        /// The index must be valid for both meCards and meCardsData, which are filled separately.
        /// The card is activated, given its suit and rank, and then marked as not a dummy.
        /// </summary>
        public void ShowMeCardsWithIndex(int index)
        {
            meCards[index].gameObject.SetActive(true);
            meCards[index].ChangeCard(meCardsData[index].suit, meCardsData[index].rank);
            meCards[index].IsDummy = false;
        }
        /// <summary>
        /// Marks each card as a dummy but leaves it active.
        /// </summary>
        public void ResetAllMeCards()
        {
            foreach (var card in meCards)
            {
                card.IsDummy = true;
            }
        }
        void OnFlipCardClicked()
        {
            backCard.IsDummy = false;
            animFlipCard.SetTrigger("FlipTrig");
            // The flip animation is triggered even when there is no card to step to.
            if (flipCards.Count == 0 || flipCardIndex > flipCards.Count) return;
            // Steps with wraparound: with 3 cards the index goes 0, 1, 2, 0.
            flipCardIndex = (flipCardIndex + 1) % flipCards.Count;
            backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
        }
        void OnOpenCardsClicked()
        {
            // Only sends the request; nothing in this view changes here.
            Network.SendOpenCards();
        }
    }
}
