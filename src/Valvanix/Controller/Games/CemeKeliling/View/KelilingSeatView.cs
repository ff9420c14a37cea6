/*
 * Drives the display of one seat at a domino card table: it binds named child components from a
 * serialized container, shows or clears a player's identity, cards, bet chips, win or loss result,
 * chat bubble and emoticon, and animates balance changes. Seat data is read through the game
 * view's controller by seat number. InitTrans assigns the fields every other method uses, so it
 * must have run before them. Running tweens and the emoticon coroutine are kept in fields so that
 * a later call can cancel the earlier one.
 */
using CodeLib;
using DG.Tweening;
using static DW;
using Frameworks.Casino;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.CemeKeliling.View
{
	public class KelilingSeatView : UnityTransform
	{
		public KelilingGameView View;

		public int seatNo;
		public Text txtWin;
		public Text txtUserId;
		public Text txtBalance;
		public Transform panCards;
		public Transform panPoint;
		public Transform panChipWin;
		public Transform panSeatView;
		public Transform panPlayerView;
		public Transform panBubbleChat;
		public Transform panWinnerTitle;
		public Transform panDealerPosition;

		public Image imgAvatarBackground;
		public Image imgAvatar;

		public Button btnSit;

		public Animator animEmoticon;
		public STChipStack chipStack;

		public List<DominoCard> cards;

		private Tweener tweenChat;
		private Tweener tweenBalance;

		private Coroutine emoticonCoroutine;
		
		
		public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
		public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
		public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
		public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
		public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);
		public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
		public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);

		/// <summary>
		/// Holds the last amount passed to ShowBet so refreshChipStack can redraw it; HideBet
		/// resets it to 0.
		/// </summary>
		public double _refreshBetAmount = 0;

		public KelilingResources Resources
		{
			get { return View.Resources; }
		}

		public Controller.KelilingGameController Controller
		{
			get { return View.Controller; }
		}

		/// <summary>
		/// Looked up from the controller on every access, not cached.
		/// </summary>
		public Model.KelilingSeatModel SeatModel
		{
			get { return Controller.GetSeatBySeatNo(seatNo); }
		}

		public bool IsMe
		{
			// True only when the displayed user id equals the global one, so it depends on TakeSit
			// having written txtUserId first.
			get { return txtUserId.text == DWGlobal.Instance.UserId; }
		}

		public KelilingSeatView(KelilingGameView view, int seatNo, Transform transform) : base(transform)
		{
			this.View = view;
			this.seatNo = seatNo;
			// Reuses an existing EmptyBehaviour or adds one; it hosts the coroutines that
			// ShowEmoticon starts and stops.
			MonoBehaviour = (gameObject.GetComponent<global::Valvanix.View.EmptyBehaviour>() ?? gameObject.AddComponent<global::Valvanix.View.EmptyBehaviour>());
		}
		
		public override void InitTrans (Transform transform) {
			base.InitTrans (transform);

			var container = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer> ();

			txtWin = container.GetItemComponent<Text>("txtWin");
			txtUserId = container.GetItemComponent<Text>("txtUserId");
			txtBalance = container.GetItemComponent<Text>("txtBalance");

			panCards = container.GetItemComponent<Transform>("panCards");
			panPoint = container.GetItemComponent<Transform>("panPoint");
			panChipWin = container.GetItemComponent<Transform>("panChipWin");
			panSeatView = container.GetItemComponent<Transform>("panSeatView");
			panPlayerView = container.GetItemComponent<Transform>("panPlayerView");
			panBubbleChat = container.GetItemComponent<Transform>("panBubbleChat");
			panWinnerTitle = container.GetItemComponent<Transform>("panWinnerTitle");
			panDealerPosition = container.GetItemComponent<Transform>("panDealerPosition");

			imgAvatarBackground = container.GetItemComponent<Image>("imgAvatarBackground");
			imgAvatar = container.GetItemComponent<Image>("imgAvatar");

			btnSit = container.GetItemComponent<Button>("btnSeat");

			chipStack = container.GetItemComponent<STChipStack>("panChipStack");
			animEmoticon = container.GetItemComponent<Animator>("animEmoticon");

			// Copies the returned items into a new list owned by this seat.
			cards = new List<DominoCard>(container.GetItemsComponent<DominoCard>("cards"));

			// Clicking the sit button sends a take-seat request for this seat number.
			btnSit.onClick.AddListener(OnButtonSitClicked);
		}
		
		/// <summary>
		/// Resets only the round's visuals; user id, balance, chat bubble and player panel stay as
		/// they are.
		/// </summary>
		public void ClearHand()
		{
			HideBet();
			HideAllCards();
			HighlightCards();
			txtWin.text = string.Empty;
			panPoint.gameObject.SetActive(false);
			panChipWin.gameObject.SetActive(false);		
			panWinnerTitle.gameObject.SetActive(false);		
		}

		/// <summary>
		/// Full reset to an empty seat, used by both TakeSit and StandUp.
		/// </summary>
		public void ClearView()
		{
			HideBet();
			HideAllCards();
			HighlightCards();
            txtWin.text = string.Empty;
			txtUserId.text = string.Empty;
			txtBalance.text = string.Empty;
			panPoint.gameObject.SetActive(false);
			panChipWin.gameObject.SetActive(false);
			panWinnerTitle.gameObject.SetActive(false);
			panBubbleChat.gameObject.SetActive(false);
			panPlayerView.gameObject.SetActive(false);

			imgAvatar.sprite = Resources.spriteDefaultAvatar;
			imgAvatarBackground.sprite = Resources.spriteNormalAvatarBackground;
            
        }

		public void TakeSit(string userId, double balance, string avatar)
		{
			// Clears the previous occupant first; the default avatar and background it sets are
			// then overwritten below.
			ClearView();

			txtUserId.text = userId;
			txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(balance);

            // The avatar argument is only tested for being non-empty; the URL loaded is built from
            // userId.
            if (!string.IsNullOrEmpty(avatar))
			{
				var avatarUrl = DWGlobal.GetAvatarUrl(userId);
				Controller.MonoBehaviour.LoadImageWWW(avatarUrl, imgAvatar, Resources.spriteDefaultAvatar);
			}
			// IsMe is evaluated here, after txtUserId has been set above.
			imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;
			panPlayerView.gameObject.SetActive(true);
		}

		public void StandUp()
		{
			ClearView();
		}

		public void ShowAllCards(bool dummy = false)
		{
			foreach (DominoCard card in cards)
			{
				card.gameObject.SetActive(true);
				card.IsDummy = dummy;
			}
		}

		public void HideAllCards()
		{
			foreach (DominoCard card in cards)
			{
				card.gameObject.SetActive(false);
				card.IsDummy = false;
			}
		}

		public void DimCards()
		{
			foreach (DominoCard card in cards)
				card.GetComponent<Image>().color = COLOR_DIM;
		}

		public void HighlightCards()
		{
			foreach (DominoCard card in cards)
				card.GetComponent<Image>().color = COLOR_HIGHLIGHT;
		}

		public void ShowChat(string message)
		{
			var txtChat = panBubbleChat.GetComponentInChildren<Text>();
			panBubbleChat.gameObject.SetActive(true);
			txtChat.text = message;
			// A 1-to-0 tween over 5 seconds with no step callback serves as a timer that hides the
			// bubble when it completes.
			tweenChat = DWUtilsExtension.Tween (1, 0, 5.0f, Ease.Linear, null, () =>
			{
                HideChat();
			});
		}

		public void HideChat()
		{
			// Kills the tween without completing it, so its completion callback does not call
			// HideChat again.
			if (tweenChat != null)
			{
				tweenChat.Kill(false);
				tweenChat = null;
			}

			var txtChat = panBubbleChat.GetComponentInChildren<Text>();
			panBubbleChat.gameObject.SetActive(false);
			txtChat.text = string.Empty;
		}

		public void ShowEmoticon(string pack, string emo)
		{
			var emoticon = View.EmoticonView.GetAnimByName(emo);
			// An unknown emoticon name is ignored, leaving any current emoticon as it is.
			if (emoticon == null) return;

			// Stops the previous hide coroutine so it cannot hide the new emoticon early.
			if (emoticonCoroutine != null)
				MonoBehaviour.StopCoroutine(emoticonCoroutine);

			animEmoticon.runtimeAnimatorController = emoticon;
			// Restarts the new animation from its beginning.
			animEmoticon.ForceStateNormalizedTime(0);
			animEmoticon.gameObject.SetActive(true);
			animEmoticon.GetComponent<Image>().preserveAspect = true;

			emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
		}

		public void HideEmoticon()
		{
		}

		/// <summary>
		/// Shows the absolute amount with a "+" prefix and appends the fee in yellow only when it
		/// is above 0; for example 0 gives "+ 0" on the draw colour instead of the winner colour.
		/// </summary>
		public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
		{
			panChipWin.gameObject.SetActive(true);
			panWinnerTitle.gameObject.SetActive(true);
			txtWin.text = "+ " + Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
			var textFee = string.Format("<color=#FBFD43FF>({0})</color>", Utils.ConvertToCurrencyWithoutFloating(feeAmount));
			if (feeAmount > 0)
				txtWin.text += textFee;
			
			panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;
            HighlightCards();

        }

		/// <summary>
		/// Shows the absolute amount with a "-" prefix, hides the winner title and dims the cards.
		/// </summary>
		public void ShowLoser(double winLoseAmount)
		{
			panChipWin.gameObject.SetActive(true);
			panWinnerTitle.gameObject.SetActive(false);
			txtWin.text = "- " + Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
			panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;
			DimCards();
		}

		public void HideWinner()
		{
			panWinnerTitle.gameObject.SetActive(false);
		}

		public void ShowTotalPoint(int totalPoint)
		{
			var txtTotalPoint = panPoint.GetComponentInChildren<Text>();
			txtTotalPoint.text = totalPoint.ToString();
			panPoint.gameObject.SetActive(true);
		}

		/// <summary>
		/// Updates only slots that have data; with 4 slots and 2 entries, slots 0 and 1 change
		/// while slots 2 and 3 keep their earlier state, and entries beyond the slot count are
		/// ignored.
		/// </summary>
		public void ShowCards(List<DominoCard.DominoCardData> cardDatas, bool isDummny = false)
		{
			for (int i = 0; i < cards.Count; i++)
			{
				if (i < cardDatas.Count)
				{
					cards[i].gameObject.SetActive(true);
					cards[i].ChangeCard(cardDatas [i].suit, cardDatas [i].rank);
					cards[i].IsDummy = isDummny;
				}
			}
		}

		public void ShowBet(double betAmount)
		{
			chipStack.ChangeAmount(betAmount, false);
			_refreshBetAmount = betAmount;
		}
		public void refreshChipStack()
        {
			ShowBet(_refreshBetAmount);
		}
		/// <summary>
		/// When the stack is active in the hierarchy it is set to 0 through ChangeAmount; otherwise
		/// it is just deactivated.
		/// </summary>
		public void HideBet()
		{
			_refreshBetAmount = 0;
			if (chipStack.gameObject.activeInHierarchy)
			{
				chipStack.ChangeAmount(0, true);
			}
			else
			{
				chipStack.gameObject.SetActive(false);
			}
		}

		public void MoveChip(Transform des, double amount)
		{
			// Sends the chips from the stack's own position to des.
			chipStack.MoveChipsAndDespawn(chipStack.transform, des, amount, 5);
		}

		/// <summary>
		/// Kills any running balance tween so two tweens never write the text at once. With force
		/// the final value is written at once; otherwise it counts linearly over 0.7 seconds, so
		/// 1000 to 1700 shows about 1350 halfway, and completion writes the exact newBalance.
		/// </summary>
		public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
		{
			if (tweenBalance != null)
			{
				tweenBalance.Kill(false);
				tweenBalance = null;
			}
			if (force)
            {
				txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance);
            }
			else
            {
				tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, (double value) => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(value), () => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance));

			}
		}

		IEnumerator WaitforAnimatorCoroutine(Animator anim)
		{
			// Waits the state's length plus its normalized time, both read when the coroutine
			// starts; a 2-second clip at normalized time 0 waits 2 seconds before hiding.
			yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
			animEmoticon.gameObject.SetActive(false);
		}

		private void OnButtonSitClicked()
		{
			// Shows a loading indicator, then requests the seat with the global balance.
			Ralnerex.UI.UIManage.Instance.ShowLoading(1, true);
			Controller.Network.SendTakeSeat(seatNo, DWGlobal.Instance.Balance);
		}
	}
}
