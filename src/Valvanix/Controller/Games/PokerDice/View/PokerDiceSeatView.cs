/*
 * Drives what one seat of a dice poker table shows: who sits there, their balance and avatar, the
 * dice faces, the bet chips, chat, emoticons, the cup shake and the round result. UI pieces are
 * bound by name from a ViewSerializableContainer, and the seat's data is reached through View and
 * Controller by seatNo. Whether the seat belongs to the local player is decided from the user id
 * currently shown, so the occupant must be written before anything that depends on IsMe. Each
 * timed effect keeps its tween or coroutine in a field, so a new call stops the previous one
 * instead of letting two run together. ClearHand resets one round's visuals, while ClearView also
 * removes the occupant.
 */
using System.Collections.Generic;
using DG.Tweening;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;
using Valvanix.View;
using static DW;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.Model;
using Ralnerex.UI;
using System;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceSeatView : CodeLib.UnityTransform
    {


        public PokerDiceGameView View;

        public int seatNo;

        public PokerDiceResources Resources { get { return View.Resources; } }
        public PokerDiceGameController Controller { get { return View.Controller; } }
        /// <summary>
        /// The seat model is looked up through the controller on every access; nothing is cached
        /// here.
        /// </summary>
        public PokerDiceSeatModel SeatModel { get { return Controller.GetSeatBySeatNo(seatNo); } }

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
        public List<DiceCard> diceCards;
        public Transform panDices;
        public Transform opponentCup;
        public Transform meCup;

        /// <summary>
        /// Reading this property has a side effect: it activates the cup matching IsMe and
        /// deactivates the other, so only the returned cup is visible afterwards.
        /// </summary>
        public Transform currCup
        {
            get
            {
                meCup.gameObject.SetActive(IsMe);
                opponentCup.gameObject.SetActive(!IsMe);
                return IsMe ? meCup : opponentCup;
            }
        }

        /// <summary>
        /// Compares the displayed user id text, not model data, so the result follows whatever
        /// TakeSit or ClearView last wrote.
        /// </summary>
        public bool IsMe { get { return txtUserId.text == DWGlobal.Instance.UserId; } }

        public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_PAN_WINNER = new Color32(20, 140, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(208, 5, 5, 255);
        public readonly Color COLOR_TEXT_WINNER = new Color32(19, 255, 0, 255);
        public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);


        private Tweener tweenChat;
        private Tweener tweenBalance;
        /// <summary>
        /// Remembers the last amount given to ShowBet so refreshChipStack can redraw the same
        /// stack; HideBet resets it to 0.
        /// </summary>
        public double _refreshBetAmount = 0;
        private Coroutine emoticonCoroutine;

        /// <summary>
        /// Holds the running cup shake so ShakeCup can stop it before starting another.
        /// </summary>
        private Coroutine crtShake = null;

        public PokerDiceSeatView(PokerDiceGameView view, int seatNo, Transform transform) : base(transform)
        {
            View = view;
            this.seatNo = seatNo;
            // Reuses an existing EmptyBehaviour or adds one; it hosts this seat's coroutines.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var viewContainer = transform.GetComponent<ViewSerializableContainer>();
            txtWin = viewContainer.GetItemComponent<Text>("txtWin");
            txtUserId = viewContainer.GetItemComponent<Text>("txtUserId");
            txtBalance = viewContainer.GetItemComponent<Text>("txtBalance");
            panCards = viewContainer.GetItemComponent<Transform>("panCards");
            panPoint = viewContainer.GetItemComponent<Transform>("panPoint");
            panChipWin = viewContainer.GetItemComponent<Transform>("panChipWin");
            panSeatView = viewContainer.GetItemComponent<Transform>("panSeatView");
            panPlayerView = viewContainer.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = viewContainer.GetItemComponent<Transform>("panBubbleChat");
            panWinnerTitle = viewContainer.GetItemComponent<Transform>("panWinnerTitle");
            panDealerPosition = viewContainer.GetItemComponent<Transform>("panDealerPosition");
            imgAvatarBackground = viewContainer.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = viewContainer.GetItemComponent<Image>("imgAvatar");
            // The button is fetched under the item name "btnSeat".
            btnSit = viewContainer.GetItemComponent<Button>("btnSeat");
            chipStack = viewContainer.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = viewContainer.GetItemComponent<Animator>("animEmoticon");
            diceCards = new List<DiceCard>(viewContainer.GetItemsComponent<DiceCard>("cards"));
            panDices = viewContainer.GetItemComponent<Transform>("panDices");
            opponentCup = viewContainer.GetItemComponent<Transform>("opponentCup");
            meCup = viewContainer.GetItemComponent<Transform>("meCup");
            // Both cups start hidden; they are shown only through currCup during a shake.
            opponentCup.gameObject.SetActive(false);
            meCup.gameObject.SetActive(false);
            btnSit.onClick.AddListener(OnButtonSitClicked);
           
        }

        /// <summary>
        /// Keeps the occupant, balance and avatar, but unlike ClearView it also resets dice ranks
        /// to NONE and stops card tweens.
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
        /// Wipes the occupant and restores the default avatar and background; dice ranks and card
        /// tweens are left as they are.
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

        /// <summary>
        /// ClearView runs first so nothing from a previous occupant remains, and txtUserId is set
        /// before the background choice below, because IsMe reads it.
        /// </summary>
        public void TakeSit(string userId, double balance, string avatar)
        {
            ClearView();
            txtUserId.text = userId;
            txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);

            // The avatar argument is only tested for being non-empty; the URL itself is built from
            // userId, and the default sprite is passed along to the loader.
            if (!string.IsNullOrEmpty(avatar))
            {
                var url = DWGlobal.GetAvatarUrl(userId);
                Controller.MonoBehaviour.LoadImageWWW(url, imgAvatar, Resources.spriteDefaultAvatar);
            }

            imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;
            panPlayerView.gameObject.SetActive(true);
        }



        public void StandUp()
        {
            ClearView();
        }




        /// <summary>
        /// With dummy set, every card is shown with the NONE rank instead of its current face.
        /// </summary>
        public void ShowAllCards(bool dummy = false)
        {

            foreach (var card in diceCards)
            {
                card.gameObject.SetActive(true);
                if (dummy) card.ChangeCard(DiceCard.DiceCardRank.NONE);
            }
        }


        public void HideAllCards()
        {
            foreach (var card in diceCards)
            {
                card.gameObject.SetActive(false);
            }
        }

        public void DimCards()
        {
            diceCards.ForEach(card => card.GetComponent<Image>().color = COLOR_DIM);
        }

        public void HighlightCards()
        {
            diceCards.ForEach(card => card.GetComponent<Image>().color = COLOR_HIGHLIGHT);
        }



        /// <summary>
        /// Any earlier timer is killed first, so a new message replaces the old one and gets a
        /// fresh hide timer rather than being hidden by the old one.
        /// </summary>
        public void ShowChat(string message)
        {
            Text ChatText = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(true);
            ChatText.text = message;
            if (tweenChat != null)
            {
                tweenChat.Kill(false); tweenChat = null;
            }
            // The tween serves only as a timer: it has no update callback and its completion
            // callback hides the bubble.
            tweenChat = 1.Tween(0, 5f, Ease.Linear, null, () => { HideChat(); });
        }

        /// <summary>
        /// Kills the timer first so a manual hide isn't followed by another HideChat from the old
        /// tween.
        /// </summary>
        public void HideChat()
        {
            if (tweenChat != null)
            {
                tweenChat.Kill(false); tweenChat = null;
            }
            Text ChatText = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(false);
            ChatText.text = string.Empty;
        }

        /// <summary>
        /// An unknown emoticon name returns without touching the current animation; otherwise any
        /// earlier hide coroutine is stopped so it cannot cut the new animation short.
        /// </summary>
        public void ShowEmoticon(string pack, string emo)
        {
           
            var anim = View.EmoticonView.GetAnimByName(emo);
            if (anim == null)
            {
                return;
            }
            if (emoticonCoroutine != null)
            {
                MonoBehaviour.StopCoroutine(emoticonCoroutine);
            }
            animEmoticon.runtimeAnimatorController = anim;
            // Restarts the new controller from its beginning before the object is shown.
            animEmoticon.ForceStateNormalizedTime(0f);
            animEmoticon.gameObject.SetActive(true);
            animEmoticon.GetComponent<Image>().preserveAspect = true;
            emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
        }

        public void HideEmoticon()
        {

        }

        /// <summary>
        /// The amount is always shown as its absolute value after "+", so winLoseAmount -500 still
        /// reads "+ 500"; a 0 amount is treated as a draw and gets COLOR_DRAW instead of the winner
        /// color.
        /// </summary>
        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(true);
            txtWin.text = "+ " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
            // The fee string is built every time but appended only for a positive fee, e.g.
            // feeAmount 20 gives "+ 500" followed by the yellow "(20)".
            var fee = string.Format("<color=#FBFD43FF>({0})</color>", Utils.ConvertToCurrencyWithoutFloating(feeAmount));
            if(feeAmount > 0) txtWin.text += fee;
            panChipWin.GetComponent<Image>().color = winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER;
            HighlightCards();

        }



        /// <summary>
        /// Shows the absolute amount after "-", hides the winner title and dims the dice.
        /// </summary>
        public void ShowLoser(double winLoseAmount)
        {
            panChipWin.gameObject.SetActive(true);
            panWinnerTitle.gameObject.SetActive(false);
            txtWin.text = "- " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
            panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;
            DimCards();
        }



        public void HideWinner()
        {
            panWinnerTitle.gameObject.SetActive(false);
        }



        public void ShowTotalPoint(int totalPoint)
        {
            Text txtTotalPoint = panPoint.GetComponentInChildren<Text>();
            txtTotalPoint.text = totalPoint.ToString();
            panPoint.gameObject.SetActive(true);
        }

        


        /// <summary>
        /// Stops at the shorter of the two lists: with 5 cards and 3 data entries, only the first 3
        /// cards change and the last 2 keep their state.
        /// </summary>
        public void ShowCards(List<DiceCard.DiceCardData> cardDatas, bool isDummy = false)
        {
            for (int i = 0; i < diceCards.Count && i < cardDatas.Count; i++)
            {
                diceCards[i].gameObject.SetActive(true);
                if (isDummy)
                    diceCards[i].ChangeCard(DiceCard.DiceCardRank.NONE);
                else
                    diceCards[i].ChangeCard(cardDatas[i].rank);
            }
        }

        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount);
            _refreshBetAmount = betAmount;
        }
        public void refreshChipStack()
        {
            ShowBet(_refreshBetAmount);
        }
        /// <summary>
        /// An active stack is animated down to 0; an inactive one is only deactivated.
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
            chipStack.MoveChipsAndDespawn(chipStack.transform, des, amount, 5);
        }

        /// <summary>
        /// Does nothing while the balance text is inactive. Any running count is killed so two
        /// tweens never write the text. With force the new value is written at once; otherwise the
        /// text counts from oldBalance to newBalance over 0.7 seconds, and the completion callback
        /// writes the exact newBalance.
        /// </summary>
        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {

            if (!txtBalance.gameObject.activeInHierarchy)
                return;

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
                tweenBalance =
                    DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear, value => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(value),
                    () => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance));
            }

        }
        /// <summary>
        /// Waits for the state length plus its normalized time, both read when the coroutine
        /// starts, then hides the emoticon.
        /// </summary>
        System.Collections.IEnumerator WaitforAnimatorCoroutine(Animator anim)
        {
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
            animEmoticon.gameObject.SetActive(false);
        }
        /// <summary>
        /// Resets only cards that are not already NONE, then hides every card.
        /// </summary>
        public void ClearCards()
        {
            for (int i = 0; i < diceCards.Count; i++)
            {
                if (diceCards[i].Rank != DiceCard.DiceCardRank.NONE)
                {
                    diceCards[i].ChangeCard(DiceCard.DiceCardRank.NONE);
                }
                diceCards[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stops the DOTween tweens on each card transform without completing them, but only while
        /// the seat object is active in the hierarchy.
        /// </summary>
        public void ClearAnimationCards()
        {
            for (int i = 0; i < diceCards.Count; i++)
            {
                if (gameObject.activeInHierarchy)
                {
                    diceCards[i].transform.DOKill(false);
                }
            }
        }
   
        /// <summary>
        /// Stopping an earlier shake also means its callback is never invoked; only the latest
        /// callback runs.
        /// </summary>
        public void ShakeCup(Action calback)
        {
            if (crtShake != null) MonoBehaviour.StopCoroutine(crtShake);
            crtShake = MonoBehaviour.StartCoroutine(IEShakeCup(calback));
        }

        /// <summary>
        /// Hides the dice, shows the current player's cup with the shake sound for one second, then
        /// reverses both and calls the callback.
        /// </summary>
        System.Collections.IEnumerator IEShakeCup(Action calback)
        {
            panDices.gameObject.SetActive(false);
            currCup.gameObject.SetActive(true);
            DWSoundLoader.PlaySound("shake_dice_sound");
            yield return new WaitForSeconds(1f);            
            currCup.gameObject.SetActive(false);
            panDices.gameObject.SetActive(true);
            calback.Invoke();
        }

        /// <summary>
        /// Shows the loading overlay and sends a take-seat request for this seat number.
        /// </summary>
        private void OnButtonSitClicked()
        {
            UIManage.Instance.ShowLoading(1f, true);
            Controller.Network.SendTakeSeat(seatNo);
        }
    }
}
