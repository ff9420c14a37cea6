/*
 * Drives one table seat's on-screen state in a domino card game. It binds named child widgets from
 * a ViewSerializableContainer, then offers show and hide operations that the game view and
 * controller call as a hand progresses. A seat is filled by TakeSit and emptied by StandUp or
 * ClearView, while ClearHand resets only per-hand visuals and keeps the occupant. Card slots, the
 * discard, the chip stack and the result panels are toggled directly, and the shared
 * QQSpiritShuffleView animates cards folding to the discard. The balance count-up and the emoticon
 * each keep one tween or coroutine handle, so a new call cancels the running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeLib;
using Valvanix.View;
using Ralnerex.UI;

using DG.Tweening;
using Frameworks.MVC;
using Frameworks.Casino;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritSeatView : UnityTransform
    {
        /// <summary>
        /// Owning game view. Resources, Controller, ShuffleView and EmoticonView are all reached
        /// through it, so it must be set before any of those are read.
        /// </summary>
        public QQSpiritGameView View;

        /// <summary>
        /// Seat index, used both to fetch this seat's model from the controller and in the
        /// take-seat request.
        /// </summary>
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
        /// <summary>
        /// Hand slots in container order. Card-data lists are matched to them by index, and extra
        /// entries on either side are ignored.
        /// </summary>
        public List<DominoCard> cards;
        /// <summary>
        /// Single slot that shows the most recently dropped card. It is hidden and marked dummy
        /// when cleared.
        /// </summary>
        public DominoCard discard;

        public Transform panActions;
        public Text txtActions;

        /// <summary>
        /// Handles for timed effects. tweenBalance and emoticonCoroutine are cancelled before a
        /// replacement starts, and tweenChat is cancelled by HideChat.
        /// </summary>
        private Tweener tweenChat;
        private Tweener tweenBalance;
        private Coroutine emoticonCoroutine;

        /// <summary>
        /// Resolved from the controller by seatNo on every access, so it reflects the current
        /// model.
        /// </summary>
        public Valvanix.Controller.Games.QQSpirit.Model.QQSpiritSeatModel SeatModel => this.Controller.GetSeatBySeatNo(seatNo);
        public QQSpiritResources Resources => this.View.Resources;
        public Valvanix.Controller.Games.QQSpirit.Controller.QQSpiritGameController Controller => this.View.Controller;
        /// <summary>
        /// Identifies the local player by comparing the displayed user id text with the logged-in
        /// user id. It is therefore only meaningful after TakeSit has written txtUserId.
        /// </summary>
        public bool IsMe => txtUserId.text == DWGlobal.Instance.UserId;

        public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);
        public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
        public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);
        /// <summary>
        /// Last amount passed to ShowBet. HideBet resets it to 0.
        /// </summary>
        public double _refreshBetAmount = 0;

        public QQSpiritSeatView(QQSpiritGameView view, int seatNo, Transform transform) : base(transform)
        {
            this.View = view;

            this.seatNo = seatNo;

            // Reuses an existing EmptyBehaviour or adds one, so this plain object has a
            // MonoBehaviour to host the emoticon and card-drop coroutines.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ?? this.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            // Widgets are bound by string key, so renaming an entry in the prefab's container must
            // be matched here. The sit button is stored under "btnSeat".
            var cotaniner = transform.GetComponent<ViewSerializableContainer>();

            txtWin = cotaniner.GetItemComponent<Text>("txtWin");
            txtUserId = cotaniner.GetItemComponent<Text>("txtUserId");
            txtBalance = cotaniner.GetItemComponent<Text>("txtBalance");

            panCards = cotaniner.GetItemComponent<Transform>("panCards");
            panPoint = cotaniner.GetItemComponent<Transform>("panPoint");
            panChipWin = cotaniner.GetItemComponent<Transform>("panChipWin");
            panSeatView = cotaniner.GetItemComponent<Transform>("panSeatView");
            panPlayerView = cotaniner.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = cotaniner.GetItemComponent<Transform>("panBubbleChat");
            panWinnerTitle = cotaniner.GetItemComponent<Transform>("panWinnerTitle");
            panDealerPosition = cotaniner.GetItemComponent<Transform>("panDealerPosition");

            imgAvatarBackground = cotaniner.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = cotaniner.GetItemComponent<Image>("imgAvatar");

            btnSit = cotaniner.GetItemComponent<Button>("btnSeat");

            chipStack = cotaniner.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = cotaniner.GetItemComponent<Animator>("animEmoticon");

            // The found components are copied into a new list owned by this seat.
            cards = new List<DominoCard>(cotaniner.GetItemsComponent<DominoCard>("cards"));
            discard = cotaniner.GetItemComponent<DominoCard>("discard");

            panActions = cotaniner.GetItemComponent<Transform>("panActions");
            txtActions = cotaniner.GetItemComponent<Text>("txtActions");

            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        /// <summary>
        /// Resets per-hand visuals between rounds and keeps the occupant's id, balance, avatar and
        /// chat. Unlike ClearView, it calls ClearCards, which blanks each slot's face.
        /// </summary>
        public void ClearHand()
        {
            HideBet();

            // Order matters: HideAllCards sets IsDummy false, then ClearCards runs last and leaves
            // every slot hidden, faceless and dummy.
            HideAllCards();
            HighlightCards();
            ClearCards();
            ClearDiscard();

            txtWin.text = string.Empty;

            panPoint.gameObject.SetActive(false);
            panChipWin.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);

            SetPanActionStatus(false, string.Empty);
        }

        /// <summary>
        /// Returns the seat to its empty state. Identity texts, avatar and player panel are reset
        /// along with the hand visuals. Card faces are only hidden, not blanked, and slots end with
        /// IsDummy false from HideAllCards.
        /// </summary>
        public void ClearView()
        {
            HideBet();

            HideAllCards();
            HighlightCards();
            ClearDiscard();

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

            SetPanActionStatus(false, string.Empty);
        }

        /// <summary>
        /// A NONE suit and rank plus the dummy flag mark the discard as empty. ShowDiscard reverses
        /// all three.
        /// </summary>
        public void ClearDiscard()
        {
            discard.Suit = DominoCard.DominoCardSuit.NONE;
            discard.Rank = DominoCard.DominoCardRank.NONE;
            discard.IsDummy = true;
            discard.gameObject.SetActive(false);
        }

        public void ShowDiscard(DominoCard.DominoCardData cardData)
        {
            // Data with either part NONE is ignored. The discard then stays exactly as it was:
            // hidden after ClearDiscard, or still showing the previous card.
            if (cardData.suit == DominoCard.DominoCardSuit.NONE ||
                cardData.rank == DominoCard.DominoCardRank.NONE)
            {
                return;
            }

            discard.gameObject.SetActive(true);
            discard.IsDummy = false;
            discard.ChangeCard(cardData.suit, cardData.rank);
        }

        /// <summary>
        /// Fills the seat for a player. It starts from ClearView so nothing from a previous
        /// occupant remains, then writes the id and balance and loads the avatar.
        /// </summary>
        public void TakeSit(string userId, double balance, string avatar)
        {
            ClearView();

            txtUserId.text = userId;
            txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);

            // The avatar argument only decides whether to download. The URL is built from userId,
            // and the default sprite is passed to LoadImageWWW.
            if (!string.IsNullOrEmpty(avatar))
            {
                string avatarUrl = DWGlobal.GetAvatarUrl(userId);
                DWUtilsExtension.LoadImageWWW(Controller.MonoBehaviour, avatarUrl, imgAvatar, Resources.spriteDefaultAvatar);
            }

            // Must run after txtUserId is set, because IsMe reads that text.
            imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;

            panPlayerView.gameObject.SetActive(true);
        }

        public void StandUp()
        {
            ClearView();
        }

        /// <summary>
        /// Shows every slot without changing its face, and applies the same dummy flag to all
        /// slots.
        /// </summary>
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

        /// <summary>
        /// Tints each slot's Image. HighlightCards undoes this by restoring white.
        /// </summary>
        public void DimCards()
        {
            foreach (DominoCard card in cards)
            {
                card.GetComponent<Image>().color = COLOR_DIM;
            }
        }

        public void HighlightCards()
        {
            foreach (DominoCard card in cards)
            {
                card.GetComponent<Image>().color = COLOR_HIGHLIGHT;
            }
        }

        /// <summary>
        /// Shows the message in the bubble and starts a 5-second linear tween. When the tween
        /// completes it calls HideChat, which kills the stored handle and empties the text.
        /// </summary>
        public void ShowChat(string message)
        {
            Text txtChat = panBubbleChat.GetComponentInChildren<Text>();

            panBubbleChat.gameObject.SetActive(true);
            txtChat.text = message;

            tweenChat = 1.Tween(0, 5f, Ease.Linear, null, () =>
            {
                this.HideChat();
            });
        }

        public void HideChat()
        {
            // When HideChat is called directly, killing the tween stops its completion from
            // running HideChat again later.
            if (tweenChat != null)
            {
                tweenChat.Kill();
                tweenChat = null;
            }

            Text txtChat = panBubbleChat.GetComponentInChildren<Text>();

            panBubbleChat.gameObject.SetActive(false);
            txtChat.text = string.Empty;
        }

        public void ShowEmoticon(string pack, string emo)
        {
            // An unknown name returns early and leaves any emoticon already playing untouched.
            RuntimeAnimatorController animatorController = View.EmoticonView.GetAnimByName(emo);

            if (animatorController == null)
            {
                return;
            }

            // Stopping the previous wait keeps an older coroutine from hiding this new emoticon
            // when its own timer ends.
            if (emoticonCoroutine != null)
            {
                MonoBehaviour.StopCoroutine(emoticonCoroutine);
            }

            animEmoticon.runtimeAnimatorController = animatorController;
            // Restarts the animation from the first frame, so the wait computed in
            // WaitforAnimatorCoroutine covers the whole clip.
            animEmoticon.ForceStateNormalizedTime(0);
            animEmoticon.gameObject.SetActive(true);
            animEmoticon.GetComponent<Image>().preserveAspect = true;

            emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
        }

        public void HideEmoticon()
        {
        }

        /// <summary>
        /// Shows the win panel with the absolute amount after a "+ " prefix. A zero amount counts
        /// as a draw and tints the panel COLOR_DRAW instead of the winner green. The cards are set
        /// back to full brightness.
        /// </summary>
        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            this.panChipWin.gameObject.SetActive(true);
            this.panWinnerTitle.gameObject.SetActive(true);
            this.txtWin.text = "+ " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));


            // The fee is appended as a rich-text coloured suffix only when it is positive. For
            // example, a win of 1500 with a fee of 75 shows "+ ", the formatted 1500, and then the
            // formatted 75 in parentheses.
            string txtColor = string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(feeAmount));

            if (feeAmount > 0) this.txtWin.text += txtColor;
            this.panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;

            HighlightCards();
        }

        /// <summary>
        /// The sign comes from the "- " prefix and the absolute value, so callers may pass either a
        /// negative or a positive amount. The winner title is hidden and the cards are dimmed.
        /// </summary>
        public void ShowLoser(double winLoseAmount)
        {
            this.panChipWin.gameObject.SetActive(true);
            this.panWinnerTitle.gameObject.SetActive(false);
            this.txtWin.text = "- " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
            this.panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;

            DimCards();
        }

        public void HideWinner()
        {
            this.panWinnerTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes into the first Text under panPoint, which is looked up again on each call.
        /// </summary>
        public void ShowTotalPoint(int totalPoint)
        {
            Text txtTotalPoint = this.panPoint.GetComponentInChildren<Text>();
            txtTotalPoint.text = totalPoint.ToString();
            this.panPoint.gameObject.SetActive(true);
        }

        /// <summary>
        /// With isDummy, slots are shown faceless (NONE/NONE) and marked dummy, and the data list
        /// only sets how many slots appear. By C# overload rules, a one-argument call binds to the
        /// single-parameter overload below, not this one.
        /// </summary>
        public void ShowCards(List<DominoCard.DominoCardData> cardDatas, bool isDummy = false)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);

                if (isDummy)
                {
                    cards[i].ChangeCard(DominoCard.DominoCardSuit.NONE, DominoCard.DominoCardRank.NONE);
                }
                else
                {
                    cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                }

                cards[i].IsDummy = isDummy;
            }
        }

        /// <summary>
        /// Sets the stack without animation (the false flag) and remembers the amount.
        /// </summary>
        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount, false);
            _refreshBetAmount = betAmount;
        }

        /// <summary>
        /// Re-applies the stack's current Chips value without animation, redrawing it at the same
        /// amount.
        /// </summary>
        public void refreshChipStack()
        {
            chipStack.ChangeAmount(chipStack.Chips, false);
        }

        public void HideBet()
        {
            _refreshBetAmount = 0;

            // An active stack is driven to 0 with the animated flag. An inactive one is kept
            // inactive and its amount is not touched.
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
            this.chipStack.MoveChipsAndDespawn(this.chipStack.transform, des, amount, 5);
        }

        /// <summary>
        /// Counts the balance text from oldBalance to newBalance over 0.7 s, or writes newBalance
        /// at once when force is true. If the text is not active in the hierarchy, nothing is
        /// written and the display keeps its old value.
        /// </summary>
        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (txtBalance.gameObject.activeInHierarchy == false)
            {
                return;
            }

            // Killing any running count-up first keeps two tweens from taking turns writing the
            // text.
            if (tweenBalance != null)
            {
                tweenBalance.Kill();
                tweenBalance = null;
            }

            if (force == true)
            {
                txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                // The completion callback writes newBalance exactly, so the final text does not
                // depend on the value of the last update frame.
                tweenBalance = oldBalance.Tween(newBalance, 0.7f, Ease.Linear
                    , (double value) => { txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(value); }
                    , () => { txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance); });
            }
        }

        IEnumerator WaitforAnimatorCoroutine(Animator anim)
        {
            // The wait is the clip length plus the current normalized time. Because ShowEmoticon
            // resets the time to 0, this is about one clip length; for example, a 1.5 s clip hides
            // after about 1.5 s.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime); //Wait for animation to finish playing
            // Hides the animEmoticon field rather than the anim argument. ShowEmoticon passes that
            // same object, so they match.
            animEmoticon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Blanks every slot's face, skipping ChangeCard when it is already NONE/NONE, then marks
        /// the slot dummy and hides it. This happens regardless of how many cards the hand held.
        /// </summary>
        public void ClearCards()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].Rank != DominoCard.DominoCardRank.NONE || cards[i].Suit != DominoCard.DominoCardSuit.NONE)
                {
                    cards[i].ChangeCard(DominoCard.DominoCardSuit.NONE, DominoCard.DominoCardRank.NONE);
                }

                cards[i].IsDummy = true;

                cards[i].gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Face-up reveal used by the card-drop sequence. Each slot takes the given data, and any
        /// slot whose resulting suit or rank is NONE is marked dummy, so DropCards will skip it.
        /// </summary>
        public void ShowCards(List<DominoCard.DominoCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);

                cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                if (cards[i].Suit == DominoCard.DominoCardSuit.NONE || cards[i].Rank == DominoCard.DominoCardRank.NONE)
                    cards[i].IsDummy = true;
                else
                    cards[i].IsDummy = false;
            }
        }

        /// <summary>
        /// For each non-dummy slot matched by index, this blanks and hides the slot, flies a back
        /// card from it to the discard through ShuffleView, and shows that slot's data on the
        /// discard. With several drops the discard ends on the last valid one; for example, data
        /// [A, NONE, C] leaves C shown.
        /// </summary>
        public void DropCards(List<DominoCard.DominoCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                if (cards[i].IsDummy)
                    continue;

                cards[i].ChangeCard(DominoCard.DominoCardSuit.NONE, DominoCard.DominoCardRank.NONE);
                cards[i].gameObject.SetActive(false);

                // The slot's transform only supplies the flight's start position; the slot itself
                // is already hidden.
                View.ShuffleView.FoldCard(cards[i].transform, discard.transform);
                ShowDiscard(cardDatas[i]);
            }
        }

        /// <summary>
        /// Runs on this seat's MonoBehaviour, so the sequence stops if that behaviour's GameObject
        /// is deactivated or destroyed.
        /// </summary>
        public void PlayerDropCard(List<DominoCard.DominoCardData> cards, float timeAnim)
        {
            MonoBehaviour.StartCoroutine(IEPlayerDropCard(cards, timeAnim));
        }

        /// <summary>
        /// Reveals the cards, holds them for timeAnim seconds, then drops them. The one-argument
        /// call binds to the single-parameter ShowCards.
        /// </summary>
        IEnumerator IEPlayerDropCard(List<DominoCard.DominoCardData> cards, float timeAnim)
        {
            
                ShowCards(cards);
                yield return new WaitForSeconds(timeAnim);

                DropCards(cards);
            
        }

        /// <summary>
        /// The text is written even when the panel is hidden, so callers clear it by passing an
        /// empty string.
        /// </summary>
        public void SetPanActionStatus(bool active, string text)
        {
            this.panActions.gameObject.SetActive(active);
            this.txtActions.text = text;
        }

        /// <summary>
        /// Shows a loading overlay and sends the take-seat request for seatNo. None of this seat's
        /// widgets change here.
        /// </summary>
        private void OnButtonSitClicked()
        {
            UIManage.Instance.ShowLoading(1f, true);
            this.Controller.Network.SendTakeSeat(this.seatNo);
        }
    }
}
