/*
 * Shows a single domino face that the player can flip through a dealt set of cards, and forwards
 * an open-cards request to the server. UpdateCards stores the list and shows its first card. Each
 * flip click plays the flip animation and advances to the next card, wrapping round the list.
 * Show, ClearHand and ClearView move backCardDrag back onto the card's position, and the two clear
 * methods also reset the flip index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using CodeLib;

using Ralnerex.UI;
using Frameworks.MVC;
using Frameworks.Casino;

using Valvanix.Manager;
using Valvanix.Controller.Games.Ceme.Network;
using Valvanix.Controller.Games.Ceme.Controller;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeCardView: UnityTransform
    {
        public CemeGameView View;
        public Transform panelContent;
        public Button btnFlipCard;
        public Button btnOpenCard;
        public DominoCard backCard;
        public Animator animFlipCard;
        public Transform backCardDrag;
        /// <summary>
        /// Index into flipCards of the face currently shown on backCard.
        /// </summary>
        int flipCardIndex = 0;
        /// <summary>
        /// Starts empty, so a flip before any UpdateCards finds no cards instead of a null list.
        /// </summary>
        List<DominoCard.DominoCardData> flipCards = new List<DominoCard.DominoCardData>();

        public CemeGameController Controller {
            get {
                return View.Controller;
            }
        }

        public CemeGameNetworkInterface Network {
            get {
                return View.Controller.Network;
            }
        }


        public CemeCardView(CemeGameView view, Transform transform) : base(transform) {
            View = view;
        }

        public override void InitTrans (Transform transform)
        {
            base.InitTrans (transform);

            var root = transform.GetComponent <ViewSerializableContainer>();
            panelContent = root.GetItemComponent<Transform>("panelContent");
            btnFlipCard = root.GetItemComponent<Button>("btnFlipCard");
            btnOpenCard = root.GetItemComponent<Button>("btnOpenCard");
            backCard = root.GetItemComponent<DominoCard>("backCard");
            animFlipCard = root.GetItemComponent<Animator>("animFlipCard");
            backCardDrag = root.GetItemComponent<Transform>("backCardDrag");

            btnFlipCard.onClick.AddListener(OnFlipCardClicked);
            btnOpenCard.onClick.AddListener(OnOpenCardsClicked);
        }

        public void Show() {
            gameObject.SetActive(true);
            // Moves backCardDrag onto backCard so it starts where the card is.
            backCardDrag.position = backCard.transform.position;
        }

        public void Hide() {
            ClearHand();
        }

        public void ClearHand() {
            gameObject.SetActive(false);
            flipCardIndex = 0;
            backCardDrag.position = backCard.transform.position;
        }

        public void ClearView() {
            gameObject.SetActive(false);
            flipCardIndex = 0;
            backCardDrag.position = backCard.transform.position;
        }

        public void UpdateCards(List<DominoCard.DominoCardData> cards) {
            // A null list is treated as empty. With an empty list, the index and the shown face
            // stay as they were. Otherwise the index goes back to 0 and the first card is shown
            // with IsDummy off.
            flipCards = cards ?? new List<DominoCard.DominoCardData>();

            if (flipCards.Count > 0) {
                flipCardIndex = 0;
                backCard.IsDummy = false;
                backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            }
        }

        void OnFlipCardClicked() {
            backCard.IsDummy = false;
            // The animation fires even when there are no cards to step through.
            animFlipCard.SetTrigger("FlipTrig");

            if (flipCards.Count == 0 || flipCardIndex > flipCards.Count) {
                return;
            }

            // Wraps round the list: with 3 cards, index 2 becomes (2 + 1) % 3 = 0.
            flipCardIndex = (flipCardIndex + 1) % flipCards.Count;
            backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
        }

        void OnOpenCardsClicked() {
            // Only sends the request; no local card state changes here.
            Network.SendOpenCards();
        }
    }
}
