/*
 * Drives one seat's display at a domino table: player name, balance, avatar, dealt cards, point
 * totals, bet chips, chat bubble, emoticon and round result. InitTrans looks up every widget by
 * key from a ViewSerializableContainer, and the seat's game state is reached through the owning
 * game view's controller by seat number. TakeSit and StandUp both begin with ClearView, which
 * resets every widget, while ClearHand resets only the per-round parts and keeps the player's
 * name, balance and avatar. The chat timer, balance counter and emoticon coroutine are kept in
 * fields so a new call can stop the previous one before starting its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.MVC;
using Frameworks.Casino;
using System.Collections;
using Valvanix.Controller.Games.DominoKeliling.Model;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using static DW;
using PathologicalGames;
using System;
using System.Collections.Generic;
using CodeLib;
using Ralnerex.UI;


namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingSeatView : UnityTransform
    {
        /// <summary>
        /// These colours are applied as Image tints; white leaves a sprite as drawn, and the greys
        /// darken it.
        /// </summary>
        public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);
        public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
        public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);

        public DominoKelilingGameView View;
        public DominoKelilingResources Resources { get { return View.Resources; } }
        public DominoKelilingGameController Controller { get { return View.Controller; } }
        /// <summary>
        /// Looked up through the controller on every access, so it always reflects the controller's
        /// current seat for this number.
        /// </summary>
        public DominoKelilingSeatModel SeatModel { get { return Controller.GetSeatBySeatNo(seatNo); } }
        public int seatNo;

        // SeatView
        public Text txtWin;
        public Text txtUserId;
        public Text txtBalance;
        public Transform panCards;
        public Transform[] panPoint;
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

        /// <summary>
        /// Ownership is judged from the label text, so this is only meaningful after TakeSit has
        /// written the user id.
        /// </summary>
        public bool IsMe { get { return txtUserId.text == DWGlobal.Instance.UserId; } }

        public DominoKelilingSeatView(DominoKelilingGameView view, int seatNo, Transform transform) : base(transform)
        {
            View = view;
            this.seatNo = seatNo;

            // Reuses an EmptyBehaviour already on the seat object or adds one, giving this plain
            // class a MonoBehaviour to run coroutines on, as ShowEmoticon does.
            MonoBehaviour = this.gameObject.GetComponent<global::Valvanix.View.EmptyBehaviour>() ?? this.gameObject.AddComponent<global::Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Every lookup below needs a matching key in this container on the seat transform.
            var serializable = transform.GetComponent<ViewSerializableContainer>();

            txtWin = serializable.GetItemComponent<Text>("txtWin");
            txtUserId = serializable.GetItemComponent<Text>("txtUserId");
            txtBalance = serializable.GetItemComponent<Text>("txtBalance");
            panCards = serializable.GetItemComponent<Transform>("panCards");
            panPoint = serializable.GetItemsComponent<Transform>("panPoint");
            panChipWin = serializable.GetItemComponent<Transform>("panChipWin");
            panSeatView = serializable.GetItemComponent<Transform>("panSeatView");
            panPlayerView = serializable.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = serializable.GetItemComponent<Transform>("panBubbleChat");
            panWinnerTitle = serializable.GetItemComponent<Transform>("panWinnerTitle");
            panDealerPosition = serializable.GetItemComponent<Transform>("panDealerPosition");
            imgAvatarBackground = serializable.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = serializable.GetItemComponent<Image>("imgAvatar");
            // The sit button is stored in the container under the key "btnSeat".
            btnSit = serializable.GetItemComponent<Button>("btnSeat");

            chipStack = serializable.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = serializable.GetItemComponent<Animator>("animEmoticon");
            // Copied into a list so the seat's card slots keep a fixed order; ShowCards fills them
            // by index.
            cards = new List<DominoCard>(serializable.GetItemsComponent<DominoCard>("cards"));
            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        /// <summary>
        /// Resets only what belongs to one round: bet chips, cards, win text, point totals and
        /// result panels. Name, balance, avatar and chat stay as they are.
        /// </summary>
        public void ClearHand()
        {
            HideBet();
            HideAllCards();
            // The hidden cards are reset to full brightness so a dim left over from a lost round
            // does not carry into the next deal.
            HighlightCards();

            txtWin.text = String.Empty;

            ClearTotalPoint();

            panChipWin.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Full reset used before a player sits and after one stands. It also hides the player
        /// panel and chat bubble and restores the default avatar and background sprites.
        /// </summary>
        public void ClearView()
        {
            HideBet();
            HideAllCards();
            HighlightCards();

            txtWin.text = String.Empty;
            txtUserId.text = String.Empty;
            txtBalance.text = String.Empty;

            ClearTotalPoint();

            panChipWin.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);
            panBubbleChat.gameObject.SetActive(false);
            panPlayerView.gameObject.SetActive(false);

            imgAvatar.sprite = Resources.spriteDefaultAvatar;
            imgAvatarBackground.sprite = Resources.spriteNormalAvatarBackground;
        }

        public void TakeSit(string userId, double balance, string avatar)
        {
            // Clearing first ensures no cards, points or chat from the previous occupant remain.
            ClearView();

            txtUserId.text = userId;
            txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(balance);

            // The avatar argument is only checked for emptiness; the image URL is built from
            // userId. The image loads through the controller's MonoBehaviour, with the default
            // avatar sprite passed alongside.
            if (!string.IsNullOrEmpty(avatar))
            {
                string url = DWGlobal.GetAvatarUrl(userId);

                this.Controller.MonoBehaviour.LoadImageWWW(url, imgAvatar, Resources.spriteDefaultAvatar);
            }

            // This must follow the assignment of txtUserId above, because IsMe reads that label.
            imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;

            panPlayerView.gameObject.SetActive(true);
        }

        public void StandUp()
        {
            ClearView();
        }

        /// <summary>
        /// Shows every slot and sets IsDummy on all of them to the given flag; HideAllCards sets
        /// the flag back to false.
        /// </summary>
        public void ShowAllCards(bool dummy = false)
        {
            foreach (var card in cards)
            {
                card.gameObject.SetActive(true);
                card.IsDummy = dummy;
            }
        }

        public void HideAllCards()
        {
            foreach (var card in cards)
            {
                card.gameObject.SetActive(false);
                card.IsDummy = false;
            }
        }

        /// <summary>
        /// ShowLoser uses this dim tint. HighlightCards, called from ShowWinnner and from both
        /// resets, restores full brightness.
        /// </summary>
        public void DimCards()
        {
            foreach (var card in cards)
            {
                card.GetComponent<Image>().color = COLOR_DIM;
            }
        }

        public void HighlightCards()
        {
            foreach (var card in cards)
            {
                card.GetComponent<Image>().color = COLOR_HIGHLIGHT;
            }
        }

        public void ShowChat(String message)
        {
            var textSpeed = panBubbleChat.GetComponentInChildren<Text>();

            panBubbleChat.gameObject.SetActive(true);
            textSpeed.text = message;

            // A throwaway value is tweened from 1 to 0 over 5 seconds purely as a timer; on
            // completion the bubble is hidden.
            tweenChat = 1.Tween(0, 5f, Ease.Linear, null, () => { HideChat(); });
        }

        public void HideChat()
        {
            // Killing the pending timer means that, after a manual hide, its completion callback
            // will not run later.
            if (tweenChat != null)
            {
                tweenChat.Kill();
                tweenChat = null;
            }

            var textSpeed = panBubbleChat.GetComponentInChildren<Text>();

            panBubbleChat.gameObject.SetActive(false);
            textSpeed.text = String.Empty;
        }

        public void ShowEmoticon(string pack, string emo)
        {
            // If the emoticon view has no animator for this name, the method returns and any
            // emoticon already playing is left as it is.
            RuntimeAnimatorController animatorController = View.EmoticonView.GetAnimByName(emo);

            if (null == animatorController)
                return;

            //ensure no coroutine is running
            if (emoticonCoroutine != null)
            {
                // Stops the previous emoticon's hide coroutine so it cannot hide the new emoticon
                // early.
                MonoBehaviour.StopCoroutine(emoticonCoroutine);
            }

            animEmoticon.runtimeAnimatorController = animatorController;

            //ensure animator is reset
            animEmoticon.ForceStateNormalizedTime(0f);
            animEmoticon.gameObject.SetActive(true);
            animEmoticon.GetComponent<Image>().preserveAspect = true;

            // The hide coroutine is stored so the next ShowEmoticon call can stop it.
            emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
        }

        private IEnumerator WaitforAnimatorCoroutine(Animator anim)
        {
            // Waits for the layer-0 state length plus its normalized time. For example, just after
            // the reset to 0 with a 2-second clip, it waits 2 seconds and then hides the emoticon.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
            animEmoticon.gameObject.SetActive(false);
        }

        public void HideEmoticon()
        {

        }

        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(true);

            // Uses the absolute value with a fixed plus sign. For example, an amount of 5000 shows
            // as "+ " followed by 5000 formatted as currency.
            txtWin.text = "+ " + Utils.ConvertToCurrencyWithoutFloating(Math.Abs(winLoseAmount));

            var feeTxt = string.Format("<color=#FBFD43FF>({0})</color>",  Utils.ConvertToCurrencyWithoutFloating(feeAmount));
            // The fee is appended in yellow rich text only when it is positive. For example, a fee
            // of 250 adds the formatted 250 in brackets after the amount.
            if (feeAmount > 0) {
                txtWin.text =  txtWin.text + feeTxt;
            }

            // A zero amount paints the chip panel with the grey draw colour and anything else with
            // green. The winner title is shown either way.
            panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;

            HighlightCards();

        }

        /// <summary>
        /// Hides the winner title, shows the absolute amount after a minus sign on a red panel, and
        /// dims the cards.
        /// </summary>
        public void ShowLoser(double winLoseAmount)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(false);

            txtWin.text = "- " + Utils.ConvertToCurrencyWithoutFloating(Math.Abs(winLoseAmount));

            panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;

            DimCards();
        }

        public void HideWinner()
        {
            panWinnerTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Empties and hides every point panel.
        /// </summary>
        public void ClearTotalPoint()
        {
            foreach (var panPointItem in panPoint)
            {
                var txtPoint = panPointItem.GetComponentInChildren<Text>();
                txtPoint.text = String.Empty;
                panPointItem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills point panels by index. Values beyond the number of panels are dropped: with 3
        /// values and 2 panels, only the first two are shown. Panels past the array's length keep
        /// their previous state, and a null array clears them all.
        /// </summary>
        public void ShowTotalPoint(int[] totalPoint)
        {
            if (totalPoint == null || totalPoint.Length < 0)
            {
                ClearTotalPoint();
                return;
            }

            for (int i = 0; i < totalPoint.Length; i++)
            {
                if (i >= panPoint.Length) return;

                var txtPoint = panPoint[i].GetComponentInChildren<Text>();

                txtPoint.text = totalPoint[i].ToString();
                panPoint[i].gameObject.SetActive(true);
            }
        }

        public void ShowCards(List<DominoCard.DominoCardData> cardDatas, bool isDummny = false)
        {
            // Fills up to the shorter of the slot list and the data list. For example, with 4
            // slots and 3 cards, slots 0 to 2 change and slot 3 is left as it was.
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);
                cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                cards[i].IsDummy = isDummny;
            }
        }

        /// <summary>
        /// Last bet amount shown. refreshChipStack redraws it, and HideBet sets it back to zero.
        /// </summary>
        public double _refreshBetAmount = 0;
        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount, false);
            _refreshBetAmount = betAmount;
        }

        public void refreshChipStack()
        {
            ShowBet(_refreshBetAmount);
        }

        public void HideBet()
        {
            _refreshBetAmount = 0;
            // An active stack is driven to zero with the flag set to true; an inactive one is just
            // kept inactive.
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
            // Chips leave from the stack's own transform toward des.
            chipStack.MoveChipsAndDespawn(chipStack.transform, des, amount, 5);
        }

        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            //KILL TWEENNER
            if (tweenBalance != null)
            {
                // Killing the running counter stops two tweens from writing the label at the same
                // time.
                tweenBalance.Kill();
                tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                // Counts linearly from the old to the new balance over 0.7 seconds. The completion
                // callback writes the exact newBalance, so the final text does not depend on the
                // last interpolated frame.
                tweenBalance = oldBalance.Tween(newBalance, 0.7f, Ease.Linear,
                                                value => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(value),
                                                () => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        #region Event
        private void OnButtonSitClicked()
        {
            // Shows a loading overlay and sends a take-seat request with this seat number and the
            // user's global balance. The seat view itself is not changed here.
            UIManage.Instance.ShowLoading(1f, true);
            Controller.Network.SendTakeSeat(seatNo, DWGlobal.Instance.Balance);
        }
        #endregion
    }
}
