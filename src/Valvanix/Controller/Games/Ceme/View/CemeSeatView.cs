/*
 * Drives one Ceme table seat on screen: the player's name, balance and avatar, the domino cards,
 * the bet chip stack, the point and win/loss panels, chat bubbles and emoticons. InitTrans wires
 * the widgets from the ViewSerializableContainer, and every other method assumes it has run.
 * TakeSit fills the seat and ClearView or StandUp empties it, while ClearHand resets only
 * per-round visuals between hands. Tweens for chat and balance and the emoticon coroutine are kept
 * in fields so a newer call can cancel the older one before starting its own.
 */
namespace Valvanix.Controller.Games.Ceme.View
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using PathologicalGames;
    using Ralnerex.UI;
    using Valvanix.Controller.Games.Ceme.Controller;
    using Valvanix.Controller.Games.Ceme.Model;
    using Frameworks.Casino;
    using Frameworks.MVC;
    using static DW;

    public class CemeSeatView : CodeLib.UnityTransform
    {
        public CemeGameView View;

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

        Tweener tweenChat;
        Tweener tweenBalance;
        Coroutine emoticonCoroutine;

        public CemeResources Resources { get { return View.Resources; } }
        public CemeGameController Controller { get { return View.Controller; } }
        /// <summary>
        /// Looks the model up through the controller by seatNo on every access, so it follows
        /// whatever the controller currently holds for this seat number.
        /// </summary>
        public CemeSeatModel SeatModel { get { return Controller.GetSeatBySeatNo(seatNo); } }

        /// <summary>
        /// Compares the displayed name with the global user id, so it is meaningful only after
        /// TakeSit has written txtUserId; ClearView blanks that text.
        /// </summary>
        public bool IsMe { get { return txtUserId.text == DWGlobal.Instance.UserId; } }

        public CemeSeatView(CemeGameView view, int seatNo, Transform transform) : base(transform)
        {
            View = view;
            this.seatNo = seatNo;
            
            // Reuses an EmptyBehaviour already on the object or adds one, giving this plain class
            // a component to host the coroutines started in ShowEmoticon.
            MonoBehaviour = gameObject.GetComponent<Valvanix.View.EmptyBehaviour>() ?? gameObject.AddComponent<Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            ViewSerializableContainer container = transform.GetComponent<ViewSerializableContainer>();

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
            // The button is stored in the key "btnSeat" in the container, not "btnSit".
            btnSit = container.GetItemComponent<Button>("btnSeat");
            chipStack = container.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = container.GetItemComponent<Animator>("animEmoticon");
            // Copies the container's card array into a new list; its order is the deal order used
            // by ShowCards and by the shuffle view.
            cards = new List<DominoCard>(container.GetItemsComponent<DominoCard>("cards"));

            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        /// <summary>
        /// Resets round state but keeps the player's name, balance and avatar. HideAllCards leaves
        /// cards non-dummy, then ClearCards sets their faces to NONE and marks them dummy, so dummy
        /// is the final state.
        /// </summary>
        public void ClearHand()
        {
            HideBet();
            HideAllCards();
            HighlightCards();
            ClearCards();
            ClearAnimationCards();
            txtWin.text = string.Empty;
            panPoint.gameObject.SetActive(false);
            panChipWin.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Empties the seat for the next occupant. Unlike ClearHand, it does not reset card faces
        /// or stop card tweens.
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
            ClearView();

            txtUserId.text = userId;
            // Only the balance is formatted; the caller passes the raw value.
            txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(balance);

            // The avatar argument only gates loading: the URL is built from userId, and the
            // default avatar sprite is passed as the fallback.
            if (!string.IsNullOrEmpty(avatar))
            {
                string content_url = DWGlobal.GetAvatarUrl(userId);
                Controller.MonoBehaviour.LoadImageWWW(content_url, imgAvatar, Resources.spriteDefaultAvatar);
            }

            // IsMe reads txtUserId, which was set just above.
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

        /// <summary>
        /// Image colors tint the sprite: white leaves it as drawn, and the grey values darken it.
        /// COLOR_DIM and COLOR_DRAW hold the same grey.
        /// </summary>
        public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);
        public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
        public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);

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

        public void ShowChat(string message)
        {
            // Kills any running timer so an earlier message's countdown cannot hide this one. For
            // example, a second message sent 3 s after the first still stays up for its full 5 s.
            if (tweenChat != null)
            {
                tweenChat.Kill();
                tweenChat = null;
            }

            Text txtChat = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(true);
            txtChat.text = message;

            // Tweens 1 to 0 over 5 s with no update callback, so it acts only as a timer whose
            // completion hides the bubble.
            tweenChat = DWUtilsExtension.Tween(1, 0, 5f, Ease.Linear, null, () =>
                {
                    HideChat();
                });
        }

        public void HideChat()
        {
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
            RuntimeAnimatorController anim = View.EmoticonView.GetAnimByName(emo);

            // An unknown emoticon name leaves whatever is currently shown untouched.
            if (anim == null)
            {
                return;
            }

            // Stops the previous auto-hide coroutine so it cannot deactivate the new animation
            // early.
            if (emoticonCoroutine != null)
            {
               MonoBehaviour.StopCoroutine(emoticonCoroutine);
            }

            animEmoticon.runtimeAnimatorController = anim;
            animEmoticon.ForceStateNormalizedTime(0); // rewind to first frame
            animEmoticon.gameObject.SetActive(true);
            
            animEmoticon.gameObject.GetComponent<Image>().preserveAspect = true;
           
            emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
        }

        public void HideEmoticon() { 

        }

        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(true);
            // Uses the absolute value with an explicit "+ ", so a signed amount such as -500 still
            // reads as a plus amount.
            txtWin.text = "+ " + Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
            string feeText = string.Format("<color=#FBFD43FF>({0})</color>", feeAmount.ConvertToCurrencyWithoutFloating());
            // The fee is appended in yellow only when positive; for example 500 with a fee of 25
            // shows the formatted 500 followed by "(25)".
            if (feeAmount > 0) txtWin.text += feeText;
            // A zero result paints the panel in the draw grey instead of the winner green.
            panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;
            HighlightCards();
        }

        public void ShowLoser(double winLoseAmount)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(false);
            // The amount is shown as an absolute value with a "- " prefix, so -300 and 300 both
            // display as "- 300" formatted.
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
            Text point = panPoint.GetComponentInChildren<Text>();
            point.text = totalPoint.ToString();
            panPoint.gameObject.SetActive(true);
        }

        public void ShowCards(List<DominoCard.DominoCardData> cardDatas, bool isDummy = false)
        {
            // Only the first cardDatas.Count cards are activated and changed; any further seat
            // cards keep their current state, and data beyond cards.Count is ignored. With 4 cards
            // and 3 data items, card index 3 is untouched.
            for (int i = 0; i < cards.Count; i++)
            {
                if (i < cardDatas.Count)
                {
                    cards[i].gameObject.SetActive(true);
                    // Dummy mode shows a blank NONE face whatever the data holds.
                    if (isDummy)
                        cards[i].ChangeCard(DominoCard.DominoCardSuit.NONE, DominoCard.DominoCardRank.NONE);
                    else
                        cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                    cards[i].IsDummy = isDummy;
                }
            }
        }

        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount, false);
            // Remembers the amount so refreshChipStack can redraw the same stack later.
            _refreshBetAmount = betAmount;
        }

        public void refreshChipStack()
        {
            ShowBet(this._refreshBetAmount);
        }

        /// <summary>
        /// Last amount passed to ShowBet; HideBet sets it back to 0.
        /// </summary>
        public double _refreshBetAmount = 0;

        public void HideBet()
        {
            _refreshBetAmount = 0;
            // Passes zero through ChangeAmount while the stack is visible in the hierarchy;
            // otherwise the stack is just deactivated.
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

        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            // Returns early when the label is not visible in the hierarchy, leaving its text and
            // any running tween as they are.
            if (!txtBalance.gameObject.activeInHierarchy) return;

            if (tweenBalance != null)
            {
                // Kill(false) stops the older tween without completing it, so its final-value
                // callback does not overwrite this update.
                tweenBalance.Kill(false);
                tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = newBalance.ConvertToCurrencyWithoutFloating();
            }
            else
            {
                // Interpolates from oldBalance to newBalance over 0.7 s, rewriting the label each
                // step. The completion callback writes the exact newBalance, so the label ends on
                // the real value rather than an interpolated one.
                tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear,
                    (value) => {
                        txtBalance.text = value.ConvertToCurrencyWithoutFloating();
                    }
                    , () => {
                        txtBalance.text = newBalance.ConvertToCurrencyWithoutFloating();
                    }
                );
            }
        }

        IEnumerator WaitforAnimatorCoroutine(Animator anim)
        {// wait for length of animation and automaticly close.
            // Reads layer 0's current state after ShowEmoticon has rewound it to time 0.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);

            // Hides the shared emoticon animator field, not the anim argument.
            animEmoticon.gameObject.SetActive(false);
        }
        public void ClearCards()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                // Calls ChangeCard only when the face is not already NONE/NONE, which skips a
                // redundant change on cards that are already blank.
                if (cards[i].Rank != DominoCard.DominoCardRank.NONE || cards[i].Suit != DominoCard.DominoCardSuit.NONE)
                    cards[i].ChangeCard(DominoCard.DominoCardSuit.NONE, DominoCard.DominoCardRank.NONE);
                cards[i].IsDummy = true;
                cards[i].gameObject.SetActive(false);
            }
        }

        public void ClearAnimationCards()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (gameObject.activeInHierarchy)
                {
                    // DOKill(false) stops card tweens where they are without jumping them to their
                    // end values. Nothing is killed while the seat object is inactive in the
                    // hierarchy.
                    cards[i].transform.DOKill(false);
                }
            }
        }

        void OnButtonSitClicked()
        {
            UIManage.Instance.ShowLoading(1, true);
            // The request carries this view's seatNo; the seat is filled later through TakeSit,
            // not here.
            Controller.Network.SendTakeSeat(seatNo);
        }
    }
}
