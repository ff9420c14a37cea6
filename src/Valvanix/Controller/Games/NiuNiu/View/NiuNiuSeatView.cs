/*
 * Drives the on-screen state of one NiuNiu table seat. The constructor and InitTrans look up the
 * seat's UI parts by name from a ViewSerializableContainer and wrap each card in a
 * NiuNiuCardTouch; the other methods depend on the fields InitTrans fills. The game view then
 * calls Show/Hide methods as a round moves through sitting, betting, dealing, revealing and
 * settling. The balance, bet and chat displays each keep one tweener, which is killed before a new
 * one starts so two animations never write the same text. ClearView resets the seat to an empty
 * chair, while ClearHand clears only round-level visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.NiuNiu.Logic;
using DG.Tweening;
using Frameworks;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.NiuNiu.View
{
	public class NiuNiuSeatView : UnityTransform
	{
		#region PROPERTIES

		public NiuNiuGameView View;
		public NiuNiuResources Resources => View.Resources;
		public Controller.NiuNiuGameController Controller => View.Controller;

		/// <summary>
		/// Looked up through the controller's model on every access rather than cached, so it
		/// always reflects the model's current seat for seatNo.
		/// </summary>
		public Model.NiuNiuSeatModel SeatModel { get { return Controller.Model.GetSeatBySeatNo(seatNo); } }

		/// <summary>
		/// Index used both for the model lookup and for the take-seat request sent when the sit
		/// button is clicked.
		/// </summary>
		public int seatNo;

		public Transform panWinLose;
		public Transform panPlayer;
		public Transform panDealer;
		public Transform panChat;
		public Transform panBet;
		public Image imgAvatar;
		public Image imgHandType;
		public Image imgAvatarFrame;
		public Text txtBet;
		public Text txtChat;
		public Text txtUserId;
		public Text txtBalance;
		public Text txtWinLose;
		public Button btnSit;
		public Animator aniEmoticon;
		/// <summary>
		/// Filled in container order by InitTrans; index 0 is the starting point for DealCards, and
		/// the first three are the cards Pick3Cards raises.
		/// </summary>
		public List<STCard> cards;

		#endregion // PROPERTIES

		#region Color

		public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
		public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
		public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
		/// <summary>
		/// Win and loss panel tints chosen by the sign of the amount in ShowWinLose; a zero amount
		/// uses COLOR_DRAW.
		/// </summary>
		public readonly Color COLOR_PAN_WINNER = new Color32(23, 117, 0, 255);
		public readonly Color COLOR_PAN_LOSER = new Color32(209, 67, 67, 255);
		public readonly Color COLOR_TEXT_WINNER = new Color32(0, 255, 0, 255);
		public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);

		#endregion // Color

		#region Privates

		/// <summary>
		/// Captured from the prefab's avatar sprite in InitTrans, restored on reset and stand-up,
		/// and passed as the fallback when loading a remote avatar.
		/// </summary>
		private Sprite sprDefaultAvatar = null;
		private Coroutine emoticonCoroutine;
		/// <summary>
		/// Last balance accepted by UpdateBalance; the next animated update counts from this value.
		/// </summary>
		private double balance = 0;
		private Tweener tweenBalance;
		private Tweener tweenChat;
		private Tweener tweenBet;

		/// <summary>
		/// One entry per card, in the same index order as cards.
		/// </summary>
		List<NiuNiuCardTouch> touches = new List<NiuNiuCardTouch>();

		#endregion // Privates

		#region METHODs

		public NiuNiuSeatView(NiuNiuGameView view, int seatNo, Transform transform) : base(transform)
		{
			this.View = view;
			this.seatNo = seatNo;

			// Reuses an existing EmptyBehaviour or adds one, so this plain object has a
			// MonoBehaviour for hosting the emoticon coroutine.
			MonoBehaviour = gameObject.GetComponent<Valvanix.View.EmptyBehaviour>() ?? gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
		}

		public override void InitTrans(Transform transform)
		{
			base.InitTrans(transform);

			var mapping = transform.GetComponent<ViewSerializableContainer>();
			panBet = mapping.GetItemComponent<Transform>("panBet");
			panWinLose = mapping.GetItemComponent<Transform>("panWinLose");
			panPlayer = mapping.GetItemComponent<Transform>("panPlayer");
			panDealer = mapping.GetItemComponent<Transform>("panDealer");
			panChat = mapping.GetItemComponent<Transform>("panChat");
			imgAvatar = mapping.GetItemComponent<Image>("imgAvatar");
			imgHandType = mapping.GetItemComponent<Image>("imgHandType");
			imgAvatarFrame = mapping.GetItemComponent<Image>("imgAvatarFrame");
			txtBet = mapping.GetItemComponent<Text>("txtBet");
			txtChat = mapping.GetItemComponent<Text>("txtChat");
			txtUserId = mapping.GetItemComponent<Text>("txtUserId");
			txtBalance = mapping.GetItemComponent<Text>("txtBalance");
			txtWinLose = mapping.GetItemComponent<Text>("txtWinLose");
			btnSit = mapping.GetItemComponent<Button>("btnSit");
			aniEmoticon = mapping.GetItemComponent<Animator>("aniEmoticon");
			cards = new List<STCard>(mapping.GetItemsComponent<STCard>("cards"));

			// Must be read before any avatar load replaces the sprite, or the default would be
			// lost.
			sprDefaultAvatar = imgAvatar.sprite;
			btnSit.onClick.AddListener(this.OnButtonSitClicked);

			for (var i = 0; i < cards.Count; i++)
			{
				var card = cards[i];
				var touch = new NiuNiuCardTouch(card);
				// Every touch starts unpicked and untouchable; in this class only Pick3Cards and
				// Unpick3Cards change the picked state afterwards.
				touch.offset = new Vector3(0, 10, 0);
				touch.IsPicked = false;
				touch.isTouchable = false;
				touches.Add(touch);
			}
		}

		/// <summary>
		/// Unlike StandUp, this also re-activates the seat object, unpicks cards and calls
		/// HideEmoticon.
		/// </summary>
		public void ClearView()
		{
			balance = 0;
			gameObject.SetActive(true);
			txtUserId.text = "";
			btnSit.gameObject.SetActive(true);
			panPlayer.gameObject.SetActive(false);
			imgAvatar.sprite = sprDefaultAvatar;
			this.HideChat();
			this.HideWinLose();
			this.Unpick3Cards();
			this.HideEmoticon();
			this.HideHandType();
			this.UndimHandCards();
			this.HideDealerButton();
			this.HideAllHandCards();
			this.HideBetAmount(true);
		}

		/// <summary>
		/// Keeps the player's identity, balance, chat and dealer button; only the results of the
		/// last hand are cleared.
		/// </summary>
		public void ClearHand()
		{
			HideWinLose();
			Unpick3Cards();
			HideHandType();
			UndimHandCards();
			HideAllHandCards();
			HideBetAmount(true);
		}

		public void UpdateAvatar(string avatar)
		{
			Controller.MonoBehaviour.LoadImageWWW(avatar, imgAvatar, sprDefaultAvatar);
		}

		public void UpdateUserId(string userId)
		{
			txtUserId.text = userId;
		}

		public void UpdateBalance(double balance, bool force = false)
		{
			// Returns before storing the value, so a call made while the text is hidden is
			// dropped. For example, with 100 stored, a hidden call with 500 is ignored and a later
			// visible call with 300 counts from 100 to 300.
			if (!txtBalance.gameObject.activeInHierarchy) { return; }

			var originalBalance = this.balance;
			var newBalance = balance;
			this.balance = balance;

			// The running tween is killed first so that its completion callback cannot later
			// overwrite the text with an older target.
			if (tweenBalance != null) { tweenBalance.Kill(); tweenBalance = null; }
			if (force)
			{
				txtBalance.text = newBalance.ConvertToCurrencyWithoutFloating();
			}
			else
			{
				// Counts linearly from the previous balance to the new one over 0.5 seconds; the
				// completion callback writes the exact final value.
				tweenBalance = originalBalance.Tween(newBalance, 0.5f, Ease.Linear, (value) => txtBalance.text = value.ConvertToCurrencyWithoutFloating(), () => txtBalance.text = newBalance.ConvertToCurrencyWithoutFloating());
			}
		}

		public void ShowBetAmount(double betAmount, bool force = false)
		{
			// A zero or negative bet only hides the panel.
			if (betAmount > 0)
			{
				// HideBetAmount kills any running count-up and deactivates panBet, so the panel is
				// re-activated right after.
				HideBetAmount();
				panBet.gameObject.SetActive(true);
				txtBet.gameObject.SetActive(true);
				if (force)
				{
					txtBet.text = betAmount.ConvertToCurrencyWithoutFloating();
				}
				else
				{
					// Always counts up from 0, not from the previous bet: raising a bet from 200
					// to 500 shows 0 rising to 500.
					tweenBet = 0d.Tween(betAmount, 0.5f, Ease.Linear, (value) => txtBet.text = value.ConvertToCurrencyWithoutFloating(), () => txtBet.text = betAmount.ConvertToCurrencyWithoutFloating());
				}
			}
			else
			{
				HideBetAmount();
			}
		}

		public void HideBetAmount(bool force = false)
		{
			if (tweenBet != null) { tweenBet.Kill(); tweenBet = null; }
			panBet.gameObject.SetActive(false);
			txtBet.text = string.Empty;
		}

		public void ShowWinLose(double amount, double feeAmount)
		{
			HideBetAmount();
			panWinLose.gameObject.SetActive(true);
			var amountText = "";
			var feeText = "";
			// For example, amount -1500 with fee 30 gives a loser tint and "-1500" followed by
			// "(30)", each formatted by ConvertToCurrencyWithoutFloating. A zero amount still gets
			// a plus sign.
			if (amount > 0)
			{
				panWinLose.GetComponent<Image>().color = COLOR_PAN_WINNER;
				amountText = $"+{Math.Abs(amount).ConvertToCurrencyWithoutFloating()}";
			}
			else if (amount < 0)
			{
				panWinLose.GetComponent<Image>().color = COLOR_PAN_LOSER;
				amountText = $"-{Math.Abs(amount).ConvertToCurrencyWithoutFloating()}";
			}
			else
			{
				panWinLose.GetComponent<Image>().color = COLOR_DRAW;
				amountText = $"+{Math.Abs(amount).ConvertToCurrencyWithoutFloating()}";
			}
			if (feeAmount > 0)
			{
				feeText += $"({Math.Abs(feeAmount).ConvertToCurrencyWithoutFloating()})";
			}
			// Unity rich-text tags show the amount in white and the fee in yellow; the fee part is
			// empty unless feeAmount is positive.
			txtWinLose.text = $"<color=white>{amountText}</color><color=yellow>{feeText}</color>";
		}

		public void HideWinLose()
		{
			panWinLose.gameObject.SetActive(false);
			txtWinLose.text = "";
		}

		public void ShowEmoticon(string emo)
		{
			var anim = View.EmoticonView.GetAnimByName(emo);
			// An unknown emoticon name returns early and leaves any emoticon already playing
			// untouched.
			if (anim == null)
				return;

			// Stops the earlier hide coroutine so it cannot hide the new emoticon before that one
			// finishes.
			if (emoticonCoroutine != null)
			{
				MonoBehaviour.StopCoroutine(emoticonCoroutine);
			}
			aniEmoticon.runtimeAnimatorController = anim;
			// Restarts the clip from its beginning even when the same emoticon is shown twice in a
			// row.
			aniEmoticon.ForceStateNormalizedTime(0);
			aniEmoticon.gameObject.SetActive(true);
			aniEmoticon.GetComponent<Image>().preserveAspect = true;
			emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(aniEmoticon));
		}

		public void HideEmoticon()
		{
		}

		public void ShowChat(string message)
		{
			HideChat();
			panChat.gameObject.SetActive(true);
			txtChat.text = message;
			// A tween from 1 to 0 with no update callback acts as a 5-second timer whose
			// completion hides the chat. Because HideChat runs first, an older timer cannot close
			// a newer message early.
			tweenChat = 1.Tween(0, 5, Ease.Linear, null, () => { this.HideChat(); });
		}

		public void HideChat()
		{
			if (tweenChat != null) { tweenChat.Kill(); tweenChat = null; }
			panChat.gameObject.SetActive(false);
			txtChat.text = string.Empty;
		}

		public void ShowDealerButton()
		{
			panDealer.gameObject.SetActive(true);
		}

		public void HideDealerButton()
		{
			panDealer.gameObject.SetActive(false);
		}

		public void ShowHandType(string handType)
		{
			imgHandType.gameObject.SetActive(true);
			imgHandType.sprite = View.Resources.GetHandTypeSprite(handType);
			imgHandType.SetNativeSize();

			// Every hand type except "HIGH_CARD" raises the first three cards.
			if (handType != "HIGH_CARD")
			{
				Pick3Cards();
			}
		}

		public void HideHandType()
		{
			imgHandType.gameObject.SetActive(false);
		}

		public void Unpick3Cards()
		{
			for (int i = 0; i < touches.Count; i++)
			{
				if (touches[i] != null)
				{
					touches[i].IsPicked = false;
				}
			}
		}

		public void Pick3Cards()
		{
			// Math.Min stops the loop from indexing past the list when a seat has fewer than three
			// cards.
			var maxCount = Math.Min(touches.Count, 3);
			for (int i = 0; i < maxCount; i++)
			{
				if (touches[i] != null)
				{
					touches[i].IsPicked = true;
				}
			}
		}

		/// <summary>
		/// panPlayer is activated before UpdateBalance, which skips all work while the balance text
		/// is inactive in the hierarchy.
		/// </summary>
		public void TakeSit(string userId, double balance)
		{
			panPlayer.gameObject.SetActive(true);
			btnSit.gameObject.SetActive(false);
			UpdateUserId(userId);
			UpdateBalance(balance);
			// The avatar frame is shown only when this seat belongs to the local user.
			imgAvatarFrame.gameObject.SetActive(userId == DWGlobal.Instance.UserId);
			Controller.MonoBehaviour.LoadImageWWW(DWGlobal.GetAvatarUrl(userId), imgAvatar, sprDefaultAvatar);
		}

		/// <summary>
		/// Returns the seat to an open chair, but unlike ClearView it leaves the emoticon and
		/// picked cards as they are.
		/// </summary>
		public void StandUp()
		{
			panPlayer.gameObject.SetActive(false);
			btnSit.gameObject.SetActive(true);
			imgAvatar.sprite = sprDefaultAvatar;
			txtUserId.text = string.Empty;
			balance = 0;
			HideChat();
			HideWinLose();
			HideHandType();
			UndimHandCards();
			HideDealerButton();
			HideAllHandCards();
			HideBetAmount(true);
		}

		public void HighlightCards(List<STCard.STCardData> cards)
		{
		}

		public void UndimHandCards()
		{
		}

		public void DimHandCards()
		{
		}

		/// <summary>
		/// Each dealt card is placed on card 0's position and then moves back to its own laid-out
		/// spot. The moves start together and take 0.1 seconds per index, so card 0 arrives at once
		/// and card 3 takes 0.3 seconds.
		/// </summary>
		public void DealCards(List<STCard.STCardData> cardDatas)
		{
			var oriCard = cards[0];
			var amount = Math.Min(cardDatas.Count, cards.Count);
			for (var i = 0; i < amount; i++)
			{
				var card = cards[i];
				var cardData = cardDatas[i];
				// The target position must be read before the card is moved to the origin.
				var pos = card.transform.position;
				card.gameObject.SetActive(true);
				card.EXShowDummy();
				card.transform.position = oriCard.transform.position;
				Sequence seq = DG.Tweening.DOTween.Sequence();
				seq.Append(card.transform.DOMove(pos, 0.1f * i));
				seq.Play();
			}
		}

		/// <summary>
		/// With showCard true, each card flips over 0.15 seconds to the suit and rank from the
		/// matching entry. Only the first min(data count, card count) cards are touched.
		/// </summary>
		public void ShowCardsImmeadiately(List<STCard.STCardData> cardDatas, bool showCard)
		{
			int amount = Math.Min(cardDatas.Count, cards.Count);
			for (int i = 0; i < amount; i++)
			{
				var card = cards[i];
				var cardData = cardDatas[i];
				card.gameObject.SetActive(true);
				card.EXShowDummy();
				if (showCard) { card.EXFlip(0.15f, cardData.suit, cardData.rank); }
			}
		}

		/// <summary>
		/// Covers every card, whatever the size of the last deal.
		/// </summary>
		public void HideAllHandCards()
		{
			foreach (var card in cards)
			{
				card.EXShowDummy();
				card.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Spawns chipCount chips, each starting 0.095 seconds after the one before it. Each moves
		/// for 0.25 seconds while fading out and is then destroyed. With 4 chips, the last starts
		/// at 0.285 seconds and ends at 0.535 seconds.
		/// </summary>
		public void MoveChips(Vector3 beginPos, Vector3 endPos, int chipCount)
		{
			for (int i = 0; i < chipCount; i++)
			{
				var _c = GameObject.Instantiate(View.Resources.chipPrefab);
				if (_c == null)
					continue;
				_c.SetParent(View.RoomView.panChipSpace);
				_c.transform.localScale = Vector3.one;
				_c.gameObject.SetActive(true);
				_c.position = beginPos;
				var sq = DOTween.Sequence();
				sq.AppendInterval(i * 0.095f);
				sq.Append(_c.DOMove(endPos, 0.25f));
				sq.Join(_c.GetComponent<Image>().DOFade(0, 0.25f));
				sq.OnComplete(() => GameObject.Destroy(_c.gameObject));
				sq.Play();
			}
		}

		private void OnButtonSitClicked()
		{
			View.Network.RequestTakeSeat(seatNo);
		}

		/// <summary>
		/// Based on panPlayer's own active flag, so it reflects the last TakeSit, StandUp or
		/// ClearView call rather than the model.
		/// </summary>
		public bool IsEmpty()
		{
			return !panPlayer.gameObject.activeSelf;
		}

		IEnumerator WaitforAnimatorCoroutine(Animator anim)
		{
			// The wait is the length of the layer-0 state plus its normalized time, both read when
			// the coroutine starts.
			yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
			aniEmoticon.gameObject.SetActive(false);
		}

		/// <summary>
		/// Seats 0 to 8 each map to a fixed color, and any other seat number keeps the default. The
		/// result wraps userId in a rich-text color tag.
		/// </summary>
		public static string GetSeatColor(string userId, int seatNo)
		{
			string color = "#FFFFFF";
			switch (seatNo)
			{
				case 0:
					color = "#FA0B0B";
					break;
				case 1:
					color = "#0BFA21";
					break;
				case 2:
					color = "#0B8DFA";
					break;
				case 3:
					color = "#FAF30B";
					break;
				case 4:
					color = "#FA8D0B";
					break;
				case 5:
					color = "#9051F9";
					break;
				case 6:
					color = "#F60BFA";
					break;
				case 7:
					color = "#6CA4B3";
					break;
				case 8:
					color = "#C7B192";
					break;
			}
			return $"<color={color}>{userId}</color>";
		}

		#endregion // METHODs
	}
}
