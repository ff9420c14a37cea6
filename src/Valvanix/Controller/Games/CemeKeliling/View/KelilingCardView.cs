/*
 * Drives the hand panel of the Keliling table: it binds its widgets from a serialized container,
 * keeps the player's cards received through UpdateCards, and changes the face shown on a single
 * back card each time the flip button is pressed. InitTrans must run before any other member,
 * since it fills every widget field and hooks both buttons. The open button only forwards to the
 * network interface. flipCardIndex is the shared cursor into flipCards, and both UpdateCards and
 * hiding reset it.
 */
using System;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using Frameworks.Casino;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Valvanix.Controller.Games.CemeKeliling.Network;
using System.Linq;

namespace Valvanix.Controller.Games.CemeKeliling.View {
	public class KelilingCardView : UnityTransform
	{
		public KelilingGameView View;

        public Transform panelContent;
        public Button btnFlipCard;
        public Button btnOpenCard;
		public DominoCard backCard;
        public Animator animFlipCard;
        public Transform backCardDrag;

        public KelilingGameController Controller { get { return this.View.Controller; } }
		public KelilingGameNetworkInterface Network { get { return this.View.Controller.Network; } }

        /// <summary>
        /// Index in flipCards of the face currently shown on backCard; it stays in 0..Count-1
        /// whenever flipCards is non-empty.
        /// </summary>
        int flipCardIndex = 0;
        List<DominoCard.DominoCardData> flipCards = new List<DominoCard.DominoCardData>();

        public KelilingCardView(KelilingGameView view, Transform transform) : base(transform)
		{
			this.View = view;
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			Frameworks.MVC.ViewSerializableContainer view = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

			this.panelContent = view.GetItemComponent<Transform>("panelContent");

            this.btnFlipCard = view.GetItemComponent<Button>("btnFlipCard");
            this.btnOpenCard = view.GetItemComponent<Button>("btnOpenCard");

            this.backCard = view.GetItemComponent<DominoCard>("backCard");
            this.animFlipCard = view.GetItemComponent<Animator>("animFlipCard");

            this.backCardDrag = view.GetItemComponent<Transform>("backCardDrag");

            this.btnFlipCard.onClick.AddListener(this.OnFlipCardClicked);
            this.btnOpenCard.onClick.AddListener(this.OnOpenCardsClicked);
		}


		/// <summary>
		/// Moves the drag handle onto the back card so the two start aligned; Show calls this
		/// before activating the panel.
		/// </summary>
		public void RefreshCardDrag()
		{
			this.backCardDrag.localPosition = this.backCard.transform.localPosition;
        }

		public void Show()
		{
			this.RefreshCardDrag();
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
            this.ClearHand();
		}

        /// <summary>
        /// Hides the panel and rewinds the cursor to 0; flipCards stays as it was until the next
        /// UpdateCards.
        /// </summary>
        public void ClearHand()
        {
            this.gameObject.SetActive(false);
            this.flipCardIndex = 0;
        }

        public void ClearView()
        {
            this.gameObject.SetActive(false);
            this.flipCardIndex = 0;
        }


        public void UpdateCards(List<DominoCard.DominoCardData> cards)
        {
            // A null list becomes empty, so the Count checks here and in the flip handler stay
            // valid; with no cards, backCard keeps whatever face and dummy state it already had.
            this.flipCards = cards ?? new List<DominoCard.DominoCardData>();

            if (this.flipCards.Count > 0) {
                this.flipCardIndex = 0;
                this.backCard.IsDummy = false;
				this.backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            }
        }

		/// <summary>
		/// Plays the flip animation and steps to the next card, wrapping around: with 3 cards,
		/// index 2 becomes (2+1)%3 = 0.
		/// </summary>
		void OnFlipCardClicked()
		{
		    this.backCard.IsDummy = false;
		    this.animFlipCard.SetTrigger("FlipTrig");
		    // With an empty list this test fails (0 < 0), which also keeps the modulo below from
		    // dividing by zero.
		    if (this.flipCardIndex < this.flipCards.Count) {
                this.flipCardIndex = (this.flipCardIndex + 1) % this.flipCards.Count;
                this.backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            }
		}

		void OnOpenCardsClicked()
		{
            // Only sends the request; the card view itself does not change here.
            this.Network.SendOpenCards();
		}
	}
}
