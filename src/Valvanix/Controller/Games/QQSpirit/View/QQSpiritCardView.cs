/*
 * Drives the player's cards during a round: a back card that cycles through the hand, a first-card
 * reveal, expanded hand slots, double/skip buttons and a draw-card choice made with toggles.
 * UpdateCards fills flipCards and the hand slots, and OnFlipCardClicked steps through flipCards.
 * The toggles and flips set choseCardIndex, which OnlickDrawCard sends. Show resets the widgets
 * and starts a per-second coroutine that updates timeOut, which gates the draw and cancel sends.
 * ClearHand and ClearView reset the shared indices. Open, double and skip go through Network,
 * while draw and cancel go through Controller.NetworkSFS2X.
 */
using Ralnerex.UI;
using Frameworks.Casino;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Frameworks.MVC;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.QQSpirit.Network;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritCardView : UnityTransform
    {
        public QQSpiritGameView View;
        public QQSpiritGameController Controller { get { return View.Controller; } }
        public QQSpiritGameNetworkInterface Network { get { return View.Controller.Network; } }

        #region UI Component
        /// <summary>
        /// Fixed hand slots, filled by position in UpdateExpanCards; slots beyond the card count
        /// are hidden.
        /// </summary>
        public List<DominoCard> handCards = new List<DominoCard>();
        public Transform panelContent;
        public Button btnFlipCard;
        public Button btnOpenCard;
        public DominoCard backCard;
        public Animator animFlipCard;
        public Transform backCardDrag;
        public Button btnDouble;
        public Button btnSkip;
        public DominoCard firstCard;
        public Button btnDrawCard;
        public Button btnCancelDraw;
        public DominoCard firstExpanCard;
        public DominoCard secondExpanCard;
        public DominoCard thirdExpanCard;
        public Transform panExpanCards;
        public Transform panPeek;
        public UIEnumToggleGroup toggleGroupCards;
        public Transform panelBlockChose;
        #endregion

        #region variable
        private bool activePeek = false;
        private int flipCardIndex = 0;
        /// <summary>
        /// -1 means no choice. Set by toggle selection or by flipping, and read by OnlickDrawCard.
        /// </summary>
        private int choseCardIndex = -1;
        /// <summary>
        /// When not -1, UpdateCards drops the card at this position before display.
        /// </summary>
        public int indexCardDraw = -1;
        /// <summary>
        /// Last value written by IETimeOut; ClearHand resets it to 0, while ClearView leaves it as
        /// is.
        /// </summary>
        private float timeOut = 0;
        private List<DominoCard.DominoCardData> flipCards = new List<DominoCard.DominoCardData>();
        private Coroutine crtTimeOut = null;
        #endregion
        public QQSpiritCardView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Coroutines need a MonoBehaviour host, so an existing EmptyBehaviour is reused or one
            // is added; SetTimeOut depends on it.
            MonoBehaviour = gameObject.GetComponent<Valvanix.View.EmptyBehaviour>() ?? gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();

            var viewContainer = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            panelContent = viewContainer.GetItemComponent<Transform>("panelContent");
            btnFlipCard = viewContainer.GetItemComponent<Button>("btnFlipCard");
            btnOpenCard = viewContainer.GetItemComponent<Button>("btnOpenCard");
            backCard = viewContainer.GetItemComponent<DominoCard>("backCard");
            animFlipCard = viewContainer.GetItemComponent<Animator>("animFlipCard");
            backCardDrag = viewContainer.GetItemComponent<Transform>("backCardDrag");
            btnDouble = viewContainer.GetItemComponent<Button>("btnDouble");
            btnSkip = viewContainer.GetItemComponent<Button>("btnSkip");
            firstCard = viewContainer.GetItemComponent<DominoCard>("firstCard");

            btnDrawCard = viewContainer.GetItemComponent<Button>("btnDrawCard");
            btnCancelDraw = viewContainer.GetItemComponent<Button>("btnCancelDraw");
            firstExpanCard = viewContainer.GetItemComponent<DominoCard>("firstExpanCard");
            secondExpanCard = viewContainer.GetItemComponent<DominoCard>("secondExpanCard");
            panExpanCards = viewContainer.GetItemComponent<Transform>("panExpanCards");
            panPeek = viewContainer.GetItemComponent<Transform>("panPeek");
            handCards = viewContainer.GetItemsComponent<DominoCard>("handCards").ToList();
            toggleGroupCards = viewContainer.GetItemComponent<UIEnumToggleGroup>("panExpanCards");
            panelBlockChose = viewContainer.GetItemComponent<Transform>("panelBlockChose");
            btnFlipCard.onClick.AddListener(OnFlipCardClicked);
            btnOpenCard.onClick.AddListener(OnOpenCardsClicked);
            btnDouble.onClick.AddListener(OnDoubleClicked);
            btnSkip.onClick.AddListener(OnSkipClicked);
            ShowPeek(false);
            for (int i = 0; i < toggleGroupCards.toggles.Length; i++)
            {
                // A per-iteration copy, so each toggle's listener reports its own index.
                int index = i;
                toggleGroupCards.toggles[i].onValueChanged.AddListener((isOn) => { onClickChoseCard(isOn, index); });
            }
            btnDrawCard.onClick.AddListener(OnlickDrawCard);
            btnCancelDraw.onClick.AddListener(OnlickCancel);
            // Starts with no toggle on and the block panel active, so no card can be chosen until
            // ShowDrawCardBtn opens the choice.
            ClearToggleGroupCards();
            panelBlockChose.gameObject.SetActive(true);
        }
        public void ClearToggleGroupCards()
        {
            foreach (var tog in toggleGroupCards.toggles)
            {
                tog.isOn = false;
            }
        }
        public void onClickChoseCard(bool isOn, int index)
        {
            // Only switching a toggle on updates the choice; switching one off leaves the last
            // selected index in place.
            if (isOn) choseCardIndex = index;
        }
        public void RefreshCardDrag()
        {
            backCardDrag.localPosition = backCard.transform.localPosition;
        }
        #region API Function
        /// <summary>
        /// Resets every control to its starting state for a new turn and restarts the countdown
        /// from _time.
        /// </summary>
        public void Show(float _time)
        {
            RefreshCardDrag();
            gameObject.SetActive(true);
            backCardDrag.position = backCard.transform.position;
            ShowDouble(false);
            UpdateShowBtn(false);
            btnFlipCard.interactable = true;
            ShowDrawCardBtn(false);
            ClearToggleGroupCards();
            panelBlockChose.gameObject.SetActive(true);
            SetTimeOut(_time);
        }
        public void UpdateShowBtn(bool canShowAct = false)
        {
            btnOpenCard.gameObject.SetActive(canShowAct);
            btnOpenCard.interactable = canShowAct;
            // Showing the open button also hides the draw buttons, so the two choices never appear
            // together.
            if (canShowAct) ShowDrawCardBtn(false);
        }
        public void Hide()
        {
            ClearHand();
        }
        public void ClearHand()
        {
            // Unlike ClearView, this also zeroes timeOut; neither method stops a running countdown
            // coroutine.
            gameObject.SetActive(false);

            flipCardIndex = 0;

            backCardDrag.position = backCard.transform.position;

            choseCardIndex = -1;
            indexCardDraw = -1;
            timeOut = 0;
        }
        public void ClearView()
        {
            gameObject.SetActive(false);

            flipCardIndex = 0;

            backCardDrag.position = backCard.transform.position;

            choseCardIndex = -1;
            indexCardDraw = -1;
        }
        public void ShowPeek(bool _active)
        {
            // The peek panel and the expanded-cards panel are mutually exclusive, and the flip
            // button is visible only in peek mode. The mode is stored in activePeek so
            // UpdateSecondCards can restore the button.
            panExpanCards.gameObject.SetActive(!_active);
            panPeek.gameObject.SetActive(_active);
            btnFlipCard.gameObject.SetActive(_active);
            activePeek = _active;
        }
        public void UpdateCards(List<DominoCard.DominoCardData> cardsresource)
        {
            // Works on a copy, so removing the drawn card leaves the caller's list unchanged.
            List<DominoCard.DominoCardData> cards = new List<DominoCard.DominoCardData>(cardsresource);
            // The bounds check skips removal when the index is past the end. For example, with 3
            // cards and indexCardDraw 1, the second card is removed and 2 remain.
            if (indexCardDraw != -1 && cards.Count > indexCardDraw)
                cards.RemoveAt(indexCardDraw);
            flipCards = cards ?? new List<DominoCard.DominoCardData>();

            if (flipCards.Count > 0)
            {
                // A new list always restarts the flip cycle, showing the first remaining card face
                // up.
                flipCardIndex = 0;
                backCard.IsDummy = false;
                backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            }

            UpdateExpanCards(cards);
        }

        public void UpdateExpanCards(List<DominoCard.DominoCardData> cards)
        {
            for (int i = 0; i < handCards.Count; i++)
            {
                // Slots past the card count get the -1 suit and rank and are hidden. With 3 slots
                // and 2 cards, slot index 2 is cleared.
                if (i >= cards.Count)
                {
                    handCards[i].IsDummy = false;
                    handCards[i].ChangeCard((DominoCard.DominoCardSuit)(-1), (DominoCard.DominoCardRank)(-1));
                    handCards[i].gameObject.SetActive(false);
                    continue;
                }
                var card = cards[i];
                handCards[i].gameObject.SetActive(true);
                handCards[i].IsDummy = false;
                // A card carrying -1 in either suit or rank is still shown, but marked as dummy.
                if (card.suit == (DominoCard.DominoCardSuit)(-1) || card.rank == (DominoCard.DominoCardRank)(-1)) handCards[i].IsDummy = true;
                handCards[i].ChangeCard(card.suit, card.rank);
            }
            ClearToggleGroupCards();
        }

        /// <summary>
        /// Only cards[0] is used. With an empty list, both first-card widgets are still activated
        /// but keep their previous faces.
        /// </summary>
        public void UpdateFirstCards(List<DominoCard.DominoCardData> cards)
        {
            firstCard.IsDummy = false;
            firstCard.gameObject.SetActive(true);
            firstExpanCard.IsDummy = false;
            firstExpanCard.gameObject.SetActive(true);

            if (cards.Count > 0)
            {
                var card = cards[0];
                firstCard.ChangeCard(card.suit, card.rank);
                firstExpanCard.ChangeCard(card.suit, card.rank);
            }
            // Disables the drag animator and hides the flip and open buttons while the first card
            // is on show.
            ActiveDragCard(false);
            btnFlipCard.interactable = false;
            btnFlipCard.gameObject.SetActive(false);
            btnOpenCard.gameObject.SetActive(false);
        }

        public void UpdateSecondCards(List<DominoCard.DominoCardData> cards)
        {
            // Hides and blanks the first card before the full hand replaces it.
            firstCard.IsDummy = true;
            firstCard.gameObject.SetActive(false);
            firstCard.ChangeCard((DominoCard.DominoCardSuit)(-1), (DominoCard.DominoCardRank)(-1));

            UpdateCards(cards);

            ActiveDragCard(true);
            btnFlipCard.interactable = true;
            // The flip button becomes visible only if peek mode was on.
            btnFlipCard.gameObject.SetActive(activePeek);
        }

        public void ActiveDragCard(bool _active)
        {
            animFlipCard.gameObject.SetActive(_active);
        }

        //hien thi lua chon x2
        public void ShowDouble(bool _active)
        {
            btnDouble.gameObject.SetActive(_active);
            btnSkip.gameObject.SetActive(_active);
        }
        public void ShowDrawCardBtn(bool _active)
        {
            btnDrawCard.gameObject.SetActive(_active);
            btnCancelDraw.gameObject.SetActive(_active);
            // Opening the draw choice hides the block panel so the toggles can be used, and turns
            // on the first toggle; its listener then sets choseCardIndex to 0.
            panelBlockChose.gameObject.SetActive(!_active);
            if (_active && toggleGroupCards.toggles.Length > 0) toggleGroupCards.toggles[0].isOn = true;
        }
        private void SetTimeOut(float _timeOut)
        {
            // Stops the previous countdown so only one coroutine writes timeOut.
            if (crtTimeOut != null) MonoBehaviour.StopCoroutine(crtTimeOut);
            crtTimeOut = MonoBehaviour.StartCoroutine(IETimeOut(_timeOut));
        }

        private IEnumerator IETimeOut(float _timeOut)
        {
            // Publishes the remaining seconds once per second. Starting from 3, timeOut goes 3, 2,
            // 1, 0 and the loop ends with timeOut still 0, because this loop never writes a
            // negative value.
            while (_timeOut >= 0)
            {
                timeOut = _timeOut;
                yield return new WaitForSeconds(1);
                _timeOut--;
            }
        }
        #endregion

        #region UI Event Handlers
        private void OnFlipCardClicked()
        {
            // The flip animation is triggered even when there are no cards to cycle.
            backCard.IsDummy = false;
            animFlipCard.SetTrigger("FlipTrig");
            if (flipCards.Count == 0 || flipCardIndex > flipCards.Count)
                return;
            // Wraps around: with 3 cards, index 2 advances to (2+1)%3 = 0. The flipped-to card
            // also becomes the chosen card.
            flipCardIndex = (flipCardIndex + 1) % flipCards.Count;
            backCard.ChangeCard(flipCards[flipCardIndex].suit, flipCards[flipCardIndex].rank);
            choseCardIndex = flipCardIndex;
        }

        void OnOpenCardsClicked()
        {
            Network.SendOpenCards();
        }

        void OnDoubleClicked()
        {
            Network.SendDouble(true);
        }

        void OnSkipClicked()
        {
            Network.SendDouble(false);
        }

        #endregion

        #region var
        public void OnlickDrawCard()
        {
            // Accepts only choice 0 or 1, and only while timeOut is not negative.
            if (choseCardIndex >= 0 && choseCardIndex < 2 && timeOut >= 0)
            {
                Controller.NetworkSFS2X.SendDrawCard(true, choseCardIndex);
            }
        }
        public void OnlickCancel()
        {
            // Cancel sends false with index 0.
            if (timeOut >= 0)
                Controller.NetworkSFS2X.SendDrawCard(false, 0);
        }
        #endregion
    }
}
