/*
 * Shows the player's dealt hand, lets them pick three cards whose points should add to a multiple
 * of ten, and sends the result to the server. InitTrans wraps each STCard in a NiuNiuCardTouch
 * whose button calls TogglePickCard. Show animates and flips the cards; when the animation ends it
 * sets isShown, and picking is ignored until then. Each pick change refreshes the number texts,
 * the hand type image and the Go button from the pickeds list and the touches' IsPicked flags.
 * Hint asks the network layer for a hint, which comes back through ShowHint.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using CodeLib;
using Valvanix.Controller.Games.NiuNiu.Logic;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	/// <summary>
	/// Niu niu action view.
	/// </summary>
	public class NiuNiuActionView : UnityTransform
	{
		public NiuNiuGameView View;
		
		public Button btnGo, btnHint;
		public Image imgHandType;
		public List<STCard> cards;
		public List<Text> txtNumbers;
		List<NiuNiuCardTouch> touches = new List<NiuNiuCardTouch>();
		/// <summary>
		/// Picked cards in click order, at most three; this order decides which txtNumbers slot
		/// shows each card's point.
		/// </summary>
		List<NiuNiuCardTouch> pickeds = new List<NiuNiuCardTouch>();

		private bool isShown = false;

		// Use this for initialization
		public NiuNiuActionView (NiuNiuGameView view, Transform transform) : base(transform)
		{
			this.View = view;
		}

		public override void InitTrans (Transform transform)
		{
			base.InitTrans (transform);

			var container = transform.GetComponent<ViewSerializableContainer> ();

			this.btnGo = container.GetItemComponent<Button> ("btnGo");
			this.btnHint = container.GetItemComponent<Button> ("btnHint");
			this.imgHandType = container.GetItemComponent<Image> ("imgHandType");
			this.cards = new List<STCard>(container.GetItemsComponent<STCard> ("cards"));
			this.txtNumbers = new List<Text> (container.GetItemsComponent<Text> ("txtNumbers"));

			for (int i = 0; i < cards.Count; i++) {
				var card = cards [i];
				var touch = new NiuNiuCardTouch (card);
				touch.offset = new Vector3(0, 20, 0);
				touch.IsPicked = false;
				touch.isTouchable = false;
				touches.Add (touch);
				var button = card.gameObject.GetComponent<Button> ();
				button.transition = Selectable.Transition.None;
				// The lambda captures this iteration's touch, since the variable is declared
				// inside the loop body.
				button.onClick.AddListener (() => TogglePickCard (touch));
			}

			btnGo.onClick.AddListener (OnGoClicked);
			btnHint.onClick.AddListener (OnHintClicked);
		}

		/// <summary>
		/// Resets picks, numbers, hand type and buttons, then hides the view; ClearHand runs the
		/// same steps.
		/// </summary>
		public void ClearView ()
		{
			this.UnpickAllCards ();
			this.isShown = false;
			for (int i = 0; i < txtNumbers.Count; i++) {
				txtNumbers [i].text = string.Empty;
			}
			imgHandType.gameObject.SetActive (false);
			btnHint.interactable = false;
			btnGo.interactable = false;
			this.gameObject.SetActive (false);
		}

		public void ClearHand ()
		{
			this.UnpickAllCards ();
			this.isShown = false;
			for (int i = 0; i < txtNumbers.Count; i++) {
				txtNumbers [i].text = string.Empty;
			}
			imgHandType.gameObject.SetActive (false);
			btnHint.interactable = false;
			btnGo.interactable = false;
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// Card i moves for 0.1*i s and then waits 0.1*(len-i) s, so with five cards every flip
		/// starts at 0.5 s and every sequence ends at 0.65 s. Slots or data past the shorter list
		/// are left untouched.
		/// </summary>
		public void Show(List<STCard.STCardData> cards)
		{
			this.isShown = false;
			// All cards start from the first slot's position; that slot's own move has zero
			// duration, so it stays put.
			var maxCard = this.cards [0];
			var len = Math.Min (this.cards.Count, cards.Count);
			for (int i = 0; i < len; i++) {
				var card = this.cards [i];
				var cardData = cards [i];
				var position = card.transform.position;
				card.EXShowDummy ();
				card.transform.position = maxCard.transform.position;
				var seq = DOTween.Sequence ();
				seq.Append (card.transform.DOMove (position, 0.1f * i));
				seq.AppendInterval (0.1f * (len - i));
				seq.AppendCallback (() => card.EXFlip (0.15f, cardData.suit, cardData.rank));
				seq.AppendInterval (0.15f);
				// Every sequence sets the same flags, so picking and Hint open as soon as the
				// first one finishes.
				seq.OnComplete (() => {
					this.isShown = true;
					btnHint.interactable = true;
				});
				seq.Play ();
			}
			gameObject.SetActive (true);
		}

		public void Hide ()
		{
			ClearHand ();
		}

		/// <summary>
		/// Unpicks a picked card, or picks an unpicked one while fewer than three are picked; a
		/// fourth pick returns without refreshing anything.
		/// </summary>
		public void TogglePickCard(NiuNiuCardTouch touch)
		{
			if (!isShown)
				return;

			if (touch.IsPicked) {
				touch.IsPicked = false;
				pickeds.Remove (touch);
			} else {
				if (pickeds.Count >= 3)
					return;
				touch.IsPicked = true;
				pickeds.Add (touch);
			}
			UpdateCalculator ();
			UpdateHandType ();
			UpdateButtons ();
		}

		/// <summary>
		/// Fills txtNumbers 0 to 2 with the picked points in pick order and slot 3 with their raw
		/// sum, which is left blank when zero; txtNumbers needs at least four entries.
		/// </summary>
		public void UpdateCalculator()
		{
			var sum = 0;
			for (int i = 0; i < pickeds.Count; i++) {
				var point = GetPoint (pickeds [i].card);
				txtNumbers [i].text = point.ToString ();
				sum += point;
			}
			for (int i = pickeds.Count; i < 3; i++) {
				txtNumbers [i].text = string.Empty;
			}
			txtNumbers [3].text = sum > 0 ? sum.ToString () : "";
		}

		/// <summary>
		/// Works from the IsPicked flags and keeps both sums mod 10; the local lists shadow the
		/// fields. Example: picking 3, 7 and King gives 3, then 0, then 0, which is a bull. The
		/// unpicked 5 and 8 give 13 mod 10 = 3, so the result is BULL_3. A remaining sum of 0 gives
		/// BULL_BULL, and a non-zero picked sum gives HIGH_CARD.
		/// </summary>
		public void UpdateHandType()
		{
			var pickeds = new List<NiuNiuCardTouch> ();
			var escapeds = new List<NiuNiuCardTouch> ();

			var pickedSum =0;
			var escapedSum = 0;

			for (int i = 0; i < this.touches.Count; i++) {
				var touch = this.touches [i];
				if (touch.IsPicked) {
					pickeds.Add (touch);
					pickedSum = (pickedSum + GetPoint (touch.card)) % 10;
				} else {
					escapeds.Add (touch);
					escapedSum = (escapedSum + GetPoint (touch.card)) % 10;
				}
			}

			var sprite = string.Empty;

			if (pickeds.Count == 3) {
				if (pickedSum == 10 || pickedSum == 0) {
					switch (escapedSum) {
					case 1:
						sprite = "BULL_1";
						break;
					case 2:
						sprite = "BULL_2";
						break;
					case 3:
						sprite = "BULL_3";
						break;
					case 4:
						sprite = "BULL_4";
						break;
					case 5:
						sprite = "BULL_5";
						break;
					case 6:
						sprite = "BULL_6";
						break;
					case 7:
						sprite = "BULL_7";
						break;
					case 8:
						sprite = "BULL_8";
						break;
					case 9:
						sprite = "BULL_9";
						break;
					case 10:
						sprite = "BULL_BULL";
						break;
					case 0:
						sprite = "BULL_BULL";
						break;
					}
				} else {
					sprite = "HIGH_CARD";
				}

				imgHandType.gameObject.SetActive (true);
				imgHandType.sprite = View.Resources.GetHandTypeSprite (sprite);
				imgHandType.SetNativeSize ();
			} else {
				imgHandType.gameObject.SetActive (false);
			}
		}

		public void UpdateButtons()
		{
			btnGo.interactable = pickeds.Count == 3;
		}

		/// <summary>
		/// Refreshes only the number texts; the hand type image and Go button stay as they were
		/// until the next toggle or ClearHand.
		/// </summary>
		public void UnpickAllCards ()
		{
			for (int i = 0; i < touches.Count; i++) {
				touches [i].IsPicked = false;
			}
			pickeds = new List<NiuNiuCardTouch> ();
			UpdateCalculator ();
		}

		/// <summary>
		/// Picks go through TogglePickCard, so a hint that arrives before isShown is set selects
		/// nothing; cards not found in the hand are skipped.
		/// </summary>
		public void ShowHint(int handType, string handName, List<STCard.STCardData> cards)
		{
			this.UnpickAllCards ();
			for (int i = 0; i < cards.Count && i < 3; i++) {
				var touch = GetTouch (cards [i]);
				if (touch != null)
					TogglePickCard (touch);
			}
		}

		public void OnHintClicked()
		{
			View.Network.RequestHint ();
		}

		/// <summary>
		/// Sends every card's current suit and rank: picked ones first in touch order, then the
		/// unpicked ones.
		/// </summary>
		public void OnGoClicked()
		{
			var cards = new List<STCard.STCardData> ();
			var pickeds = new List<STCard.STCardData> ();
			var escapeds = new List<STCard.STCardData> ();
			for (int i = 0; i < this.touches.Count; i++) {
				var touch = this.touches [i];
				var card = touch.card;
				var cardData = new STCard.STCardData {
					rank = card.Rank,
					suit = card.Suit
				};

				if (touch.IsPicked) {
					pickeds.Add (cardData);
				} else {
					escapeds.Add (cardData);
				}
			}
			cards.AddRange (pickeds);
			cards.AddRange (escapeds);
			View.Network.RequestApplyCards (cards);
		}

		public void OnResetClicked()
		{
			UnpickAllCards ();
		}

		/// <summary>
		/// Returns the first slot whose suit and rank match, or null if none does.
		/// </summary>
		public STCard GetCard(STCard.STCardData cardData)
		{
			for (int i = 0; i < cards.Count; i++) {
				var card = cards [i];
				if (card.Suit == cardData.suit && card.Rank == cardData.rank) {
					return card;
				}
			}
			return null;
		}

		public NiuNiuCardTouch GetTouch(STCard.STCardData cardData)
		{
			for (int i = 0; i < touches.Count; i++) {
				var card = touches [i].card;
				if (card.Suit == cardData.suit && card.Rank == cardData.rank) {
					return touches [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Ace counts 1, Two to Nine their face value, and Ten and the face cards 10; any other
		/// rank falls through to 0.
		/// </summary>
		public int GetPoint (STCard card)
		{
			var sum = 0;
			switch (card.Rank) {
			case STCard.STCardRank.STCardRankAce:
				return 1;
			case STCard.STCardRank.STCardRankTwo:
				return 2;
			case STCard.STCardRank.STCardRankThree:
				return 3;
			case STCard.STCardRank.STCardRankFour:
				return 4;
			case STCard.STCardRank.STCardRankFive:
				return 5;
			case STCard.STCardRank.STCardRankSix:
				return 6;
			case STCard.STCardRank.STCardRankSeven:
				return 7;
			case STCard.STCardRank.STCardRankEight:
				return 8;
			case STCard.STCardRank.STCardRankNine:
				return 9;
			case STCard.STCardRank.STCardRankTen:
				return 10;
			case STCard.STCardRank.STCardRankJack:
				return 10;
			case STCard.STCardRank.STCardRankQueue:
				return 10;
			case STCard.STCardRank.STCardRankKing:
				return 10;
			}
			return sum;
		}
	}

}
