/*
 * Drives the on-screen state of one table seat in the DominoQQ game: player identity, balance,
 * cards, per-hand points, bets, timer, chat bubble, emoticon and win/lose result. The controller
 * and game view call the Show/Hide methods as the game progresses, and the seat reads its own
 * model from the controller by seat number. InitTrans resolves every UI reference by name before
 * any other method can run. ClearHand resets one round's visuals, while ClearView also wipes the
 * occupant, and TakeSit and StandUp both start from ClearView. The chat, timer and balance tweens
 * and the emoticon coroutine are kept in fields so that a new call can stop the previous one
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using DG.Tweening;
using Valvanix.Controller.Games.DominoQQ.Controller;
using Valvanix.Controller.Games.DominoQQ.Enums;
using Valvanix.Controller.Games.DominoQQ.Model;
using Valvanix.View;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.DominoQQ.View
{
    public class DominoQQSeatView : UnityTransform
    {
        #region References

        public DominoQQGameView View;
        /// <summary>
        /// Used to fetch this seat's model from the controller and passed to the buy-in view when
        /// the sit button is clicked.
        /// </summary>
        public int seatNo;
        public Text txtWin;
        public Text txtUserId;
        public Text txtBalance;         
        public Transform panCards;
        public Transform panAction;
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
        public UIProgressBarColors progressTimer;      
        /// <summary>
        /// Card slots in the order the container lists them under "cards"; ShowCards maps data item
        /// i to slot i.
        /// </summary>
        public List<DominoCard> cards;
        /// <summary>
        /// Point labels in container order; ShowTotalPoint selects one by index.
        /// </summary>
        public List<Transform> points;

        #endregion

        #region Properties
        public DominoQQResources Resources
        {
            get { return View.Resources; }
        }

        public DominoQQGameController Controller
        {
            get { return View.Controller; }
        }

        public DominoQQSeatModel SeatModel
        {
            // Not cached: every read asks the controller again for the model with this seat
            // number.
            get { return Controller.GetSeatBySeatNo(seatNo); }
        }

        public bool IsMe
        {
            // Depends on the user id text written by TakeSit, so it only means something after
            // that text is set.
            get { return txtUserId.text == DWGlobal.Instance.UserId; }
        }

        #endregion

        #region Private Properties
                
        /// <summary>
        /// Kept so a running tween can be killed before a replacement starts, or when the element
        /// is hidden.
        /// </summary>
        Tweener tweenChat;
        Tweener tweenTimer;
        Tweener tweenBalance;

        /// <summary>
        /// Held so a new emoticon can stop the previous delayed hide before it runs.
        /// </summary>
        Coroutine emoticonCoroutine;
                
        #endregion

        #region Public Constants

         /// <summary>
         /// Card tint for the losing seat (DimCards) and pan tint for a zero result in ShowWinnner.
         /// </summary>
         public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
         public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
         public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
         public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
         public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);      
         public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
         public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);
        #endregion

        #region Constructor

        public DominoQQSeatView(DominoQQGameView view, int seatNo, Transform transform)
            : base(transform)
        {
            this.View = view;
            this.seatNo = seatNo;

            // Reuses an EmptyBehaviour on the object or adds one; it hosts the emoticon coroutine.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ??
                            gameObject.AddComponent<EmptyBehaviour>();
        }

        #endregion
                
        #region Overrides

        /// <summary>
        /// Every reference is looked up by its item name in the ViewSerializableContainer, so the
        /// prefab's names must match these strings. Some names differ from the field names: the sit
        /// button is "btnSeat", the chip stack is "panChipStack" and the timer is "imgTimer".
        /// </summary>
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            
            var mvc = transform.GetComponent<ViewSerializableContainer>();
            txtWin = mvc.GetItemComponent<Text>("txtWin");
            txtUserId = mvc.GetItemComponent<Text>("txtUserId");
            txtBalance = mvc.GetItemComponent<Text>("txtBalance");
            panCards = mvc.GetItemComponent<Transform>("panCards");
            panAction = mvc.GetItemComponent<Transform>("panAction");
            panChipWin = mvc.GetItemComponent<Transform>("panChipWin");
            panSeatView = mvc.GetItemComponent<Transform>("panSeatView");
            panPlayerView = mvc.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = mvc.GetItemComponent<Transform>("panBubbleChat");
            panWinnerTitle = mvc.GetItemComponent<Transform>("panWinnerTitle");
            panDealerPosition = mvc.GetItemComponent<Transform>("panDealerPosition");
            imgAvatarBackground = mvc.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = mvc.GetItemComponent<Image>("imgAvatar");
            btnSit = mvc.GetItemComponent<Button>("btnSeat");
            chipStack = mvc.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = mvc.GetItemComponent<Animator>("animEmoticon");
            progressTimer = mvc.GetItemComponent<UIProgressBarColors>("imgTimer");
            
            // Copied into new lists so later code can index them; slot order follows the
            // container's order.
            cards = new List<DominoCard>(mvc.GetItemsComponent<DominoCard>("cards"));
            points = new List<Transform>(mvc.GetItemsComponent<Transform>("points"));
            
            // Clicking the seat opens the buy-in view for this seat number.
            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets only what belongs to the current round. User id, balance, avatar and chat bubble
        /// are left alone, so the same player stays seated between hands.
        /// </summary>
        public void ClearHand()
        {
            HideBet();
            HideAction();
            HideAllCards();
            HighlightCards();
            HideAllPoints();
            
            txtWin.text = String.Empty;
      
            panChipWin.gameObject.SetActive(false);
            progressTimer.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Full reset to an empty seat: all of ClearHand's work, plus the occupant's texts, the
        /// player panel and the chat bubble, and the avatar sprites go back to their defaults.
        /// </summary>
        public void ClearView()
        {
            HideBet();
            HideAction();
            HideAllCards();
            HighlightCards();
            HideAllPoints();

            txtWin.text = String.Empty;
            txtUserId.text = String.Empty;
            txtBalance.text = String.Empty;

            panChipWin.gameObject.SetActive(false);
            progressTimer.gameObject.SetActive(false);
            panWinnerTitle.gameObject.SetActive(false);            
            panBubbleChat.gameObject.SetActive(false);
            panPlayerView.gameObject.SetActive(false);

            imgAvatar.sprite = Resources.spriteDefaultAvatar;
            imgAvatarBackground.sprite = Resources.spriteNormalAvatarBackground;
        }

        public void TakeSit(string userId, double balance, string avatar)
        {
            // Clears any leftovers from a previous occupant before the new one is written in.
            ClearView();
            
            txtUserId.text = userId;
            txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
            
            // The avatar argument is only checked for being non-empty; the URL itself is built
            // from the user id.
            if (!string.IsNullOrEmpty(avatar))
            {
                var avatarUrl = DWGlobal.GetAvatarUrl(userId);
                // Loaded through the controller's MonoBehaviour, with the default avatar sprite
                // passed as the fallback.
                Controller.MonoBehaviour.LoadImageWWW(avatarUrl, imgAvatar, Resources.spriteDefaultAvatar);
            }
            
            // Has to come after the user id text is set, because IsMe compares that text.
            imgAvatarBackground.sprite = IsMe ? 
                Resources.spriteMeAvatarBackground : 
                Resources.spriteNormalAvatarBackground;

            panPlayerView.gameObject.SetActive(true);
        }

        public void StandUp()
        {
            ClearView();
        }

        /// <summary>
        /// Turns on every slot without changing its face; dummy is applied to all slots alike.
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
                // Hiding also resets the dummy flag, so a later ShowCards or ShowAllCards starts
                // from a clean state.
                card.gameObject.SetActive(false);
                card.IsDummy = false;
            }
        }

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

        public void ShowTimer(float duration)
        {
            // Kills any running timer tween first, so two countdowns never write to the same bar.
            HideTimer();

            progressTimer.gameObject.SetActive(true);

            // No completion callback is given, so the bar stays visible until HideTimer, ClearHand
            // or ClearView hides it.
            tweenTimer = duration.Tween(0f, duration, Ease.Linear, 
            value =>
            {
                // Progress is the tweened value divided by duration, which keeps it between 0 and
                // 1; for example, with duration 10 and a value of 4 the bar shows 0.4.
                progressTimer.Progress = value / duration;
            });
        }

        public void HideTimer()
        {
            if (tweenTimer != null)
            {
                // Kill(false) stops the tween where it is without jumping to its end value.
                tweenTimer.Kill(false);
                tweenTimer = null;
            }

            progressTimer.gameObject.SetActive(false);
        }

        public void ShowChat(string message)
        {
            Text txtChat = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(true);
            txtChat.text = message;

            // The int tween's update does nothing, so the tween only serves as a 5-second timer
            // whose completion hides the bubble.
            tweenChat =  1.Tween(0, 5f, Ease.Linear, 
                (int value) => { },
                () =>
                {
                    HideChat();
                });         
        }

        public void HideChat()
        {
            if (tweenChat != null)
            {
                tweenChat.Kill(false);
                tweenChat = null;
            }

            Text txtChat = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(false);
            txtChat.text = String.Empty;
        }
         
        /// <summary>
        /// Emoticon
        /// </summary>
        public void ShowEmoticon(string pack, string emo)
        {
            // An emoticon name with no matching animation is ignored, and any emoticon already
            // playing is left as it is.
            RuntimeAnimatorController animController = View.EmoticonView.GetAnimByName(emo);

            if (animController == null)
                return;

            if (emoticonCoroutine != null)
            {
                // Stops the earlier delayed hide, so it cannot switch off the newly started
                // emoticon partway through.
                MonoBehaviour.StopCoroutine(emoticonCoroutine);
            }

            animEmoticon.runtimeAnimatorController = animController;
            // Restarts the new animation from its first frame, even if the same controller was
            // already assigned.
            animEmoticon.ForceStateNormalizedTime(0);
            animEmoticon.gameObject.SetActive(true);
            animEmoticon.GetComponent<Image>().preserveAspect = true;

            emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
        }

        public void HideEmoticon()
        {
        }

        public void ShowWinnner(double winLoseAmount)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(true);
            // The sign comes from the prefix, not the number: Math.Abs strips it, so the text
            // always reads as a gain.
            txtWin.text = "+ " + DW.Utils.ConvertToCurrencyWithoutFloating(Math.Abs(winLoseAmount));
            // A result of exactly 0 counts as a draw and gets the grey tint instead of the winner
            // green.
            panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;
            
            
            HighlightCards();
        }

        public void ShowLoser(double winLoseAmount)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(false);
            // For example, -500 shows the "- " prefix followed by 500 in currency format.
            txtWin.text = "- " + DW.Utils.ConvertToCurrencyWithoutFloating(Math.Abs(winLoseAmount));
             panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;
            
            DimCards();
        }

        public void HideWinner()
        {
            // Only the title is hidden; the win amount pan stays as it is.
            panWinnerTitle.gameObject.SetActive(false);
        }

        public void ShowTotalPoint(int index, int totalPoint)
        {
            // An index past the last point label is ignored.
            if (index < points.Count)
            {
                var panPoint = points[index];
                var txtPoint = panPoint.GetComponentInChildren<Text>();
                txtPoint.text = totalPoint.ToString();
                panPoint.gameObject.SetActive(true);
            }
        }

        public void HideAllPoints()
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i].gameObject.SetActive(false);
            }
        }
        
        public void ShowCards(List<DominoCard.DominoCardData> cardDatas, bool isDummny = false)
        {
            // Stops at the shorter of slots and data. With 4 slots and 3 data items, slot 4 keeps
            // whatever state it had before.
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);
                cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                cards[i].IsDummy = isDummny;
            }
        }
        #endregion

   
        #region Chips, Balance, Bet

        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount, false);
        }

        public void HideBet()
        {
            // A visible stack is brought to 0 through ChangeAmount with true as its second
            // argument (ShowBet passes false); a stack that is not active in the hierarchy is
            // simply deactivated.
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
            // Chips leave from the stack's own position and travel to des.
            chipStack.MoveChipsAndDespawn(chipStack.transform, des, amount);
        }

        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            // Killing the previous tween stops it from writing stale numbers over the new value.
            if (tweenBalance != null)
            {
                tweenBalance.Kill(false);
                tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                // Counts the text from the old balance to the new one over 0.7 seconds, then
                // writes the exact new value on completion, so the final text matches newBalance
                // precisely.
                tweenBalance = oldBalance.Tween(newBalance, 0.7f, Ease.Linear, 
                    value => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(value),
                    () => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        #endregion

        #region Action

        public void Act(string act, double amount, double remainBuyIn)
        {
            // Compared in lower case, so "Ante" or "BLIND" also match; both show the same "ANTE"
            // label. Any other action string does nothing.
            switch (act.ToLowerInvariant())
            {
                case "ante":
                case "blind":
                    ShowAction("ANTE", "#11225F");
                    break;
            }
        }


        public void Act(DominoAct act, double amount, double remainBuyIn)
        {
            switch (act)
            {
                
            }
        }

        public void HideAction()
        {
            panAction.gameObject.SetActive(false);
        }

        public void ShowAction(string act, string colorCode)
        {
        }

        #endregion

        #region Coroutines
        
        IEnumerator WaitforAnimatorCoroutine(Animator anim)
        {
            // Waits for the current layer-0 state's length plus its normalizedTime. Just after the
            // reset in ShowEmoticon, a 1.5-second clip gives a wait of about 1.5 seconds.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length +
                                            anim.GetCurrentAnimatorStateInfo(0).normalizedTime);

            // Hides the seat's emoticon object itself, whichever animator was passed in.
            animEmoticon.gameObject.SetActive(false);
        }

        #endregion

        #region Events

        void OnButtonSitClicked()
        {
            Controller.ShowBuyInView(seatNo);
        }

        #endregion
    }
}
