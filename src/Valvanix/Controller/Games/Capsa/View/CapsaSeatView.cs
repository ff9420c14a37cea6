/*
 * Drives the on-screen state of one seat at a Capsa table. InitTrans looks up the widgets by key
 * from a ViewSerializableContainer, and Resources, Controller and SeatModel are read through the
 * parent game view. The game code calls TakeSit and StandUp to put a player in the seat or take
 * them out. Per hand it calls ShowBet, the ShowAllCards variants, UpdateRank and ShowWinnner or
 * ShowLoser, then ClearHand to reset the hand while keeping the player shown. Chat, emoticon and
 * balance animations each keep their pending tween or coroutine in a field, so a newer call can
 * stop the older one. Pressing the sit button sends a take-seat request through the controller's
 * network and does not change this view.
 */
using CodeLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.Casino;
using Frameworks.MVC;
using CodeLib.Base.Extensions;
using static DW;
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.View;
using Valvanix.Manager;
using Valvanix.Controller.Games.Capsa.Model;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaSeatView : UnityTransform
    {
        public CapsaGameView View;
        public CapsaResources Resources { get { return View.Resources; } }
        public CapsaGameController Controller { get { return View.Controller; } }
        /// <summary>
        /// The model is looked up by seatNo on every read, so it follows whatever the controller
        /// currently holds for this seat.
        /// </summary>
        public CapsaSeatModel SeatModel { get { return Controller.GetSeatBySeatNo(seatNo); } }
        /// <summary>
        /// Compares the displayed user id with the global one, so the result only means something
        /// after TakeSit has written txtUserId.
        /// </summary>
        public bool IsMe { get { return txtUserId.text == DWGlobal.Instance.UserId; } }

        public int seatNo;
        public Text txtWin;
        public Text txtStatus;
        public Text txtUserId;
        public Text txtBalance;
        public Transform panCards;
        public Transform panChipWin;
        public Transform panSeatView;
        public Transform panPlayerView;
        public Transform panSideBetView;
        public Transform panBubbleChat;
        public Transform panDealerPosition;
        public Image imgAvatarBackground;
        public Image imgAvatar;
        public Button btnSit;

        public Animator animEmoticon;
        public STChipStack chipStack;
        public List<STCard> cards;
        public List<Transform> ranks;
        public CapsaSideBetView sideBetView;

        /// <summary>
        /// Cards are tinted with COLOR_DIM and COLOR_HIGHLIGHT. COLOR_DRAW tints the result panel
        /// and status text when the result is a draw.
        /// </summary>
        public readonly Color COLOR_DIM = new Color32(100, 100, 100, 255);
        public readonly Color COLOR_HIGHLIGHT = new Color32(255, 255, 255, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);

        /// <summary>
        /// The PAN colors fill the result panel and also colour the ready and wrong status texts.
        /// The TEXT colors are not read anywhere in this class.
        /// </summary>
        public readonly Color COLOR_PAN_WINNER = new Color32(23, 117, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(209, 67, 67, 255);
        public readonly Color COLOR_TEXT_WINNER = new Color32(0, 255, 0, 255);
        public readonly Color COLOR_TEXT_LOSER = new Color32(255, 0, 0, 255);

        private DG.Tweening.Tweener tweenChat;
        private DG.Tweening.Tweener tweenBalance;
        private Coroutine emoticonCoroutine;
        /// <summary>
        /// Holds each card's layout localPosition, captured once in InitTrans and in the same order
        /// as cards. ShowAllCards uses it as the slide-in starting point.
        /// </summary>
        private List<Vector3> storedCardPositions = new List<Vector3>();

        /// <summary>
        /// Holds the last amount passed to ShowBet so refreshChipStack can redraw the stack.
        /// HideBet sets it back to zero.
        /// </summary>
        public double _refreshBetAmount = 0;
        public CapsaSeatView(CapsaGameView view, int seatNo, Transform transform) : base(transform)
        {
            View = view;
            this.seatNo = seatNo;
            // Reuses an EmptyBehaviour on the seat object if one exists, otherwise adds one.
            // ShowEmoticon runs its coroutine on this component.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Every widget is looked up by string key. The sit button is stored under the key
            // "btnSeat", not "btnSit".
            var viewSerializableContainer = transform.GetComponent<ViewSerializableContainer>();
            txtWin = viewSerializableContainer.GetItemComponent<Text>("txtWin");
            txtStatus = viewSerializableContainer.GetItemComponent<Text>("txtStatus");
            txtUserId = viewSerializableContainer.GetItemComponent<Text>("txtUserId");
            txtBalance = viewSerializableContainer.GetItemComponent<Text>("txtBalance");
            panCards = viewSerializableContainer.GetItemComponent<Transform>("panCards");
            panChipWin = viewSerializableContainer.GetItemComponent<Transform>("panChipWin");
            panSeatView = viewSerializableContainer.GetItemComponent<Transform>("panSeatView");
            panPlayerView = viewSerializableContainer.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = viewSerializableContainer.GetItemComponent<Transform>("panBubbleChat");
            panSideBetView = viewSerializableContainer.GetItemComponent<Transform>("panSideBetView");
            panDealerPosition = viewSerializableContainer.GetItemComponent<Transform>("panDealerPosition");
            imgAvatarBackground = viewSerializableContainer.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = viewSerializableContainer.GetItemComponent<Image>("imgAvatar");
            btnSit = viewSerializableContainer.GetItemComponent<Button>("btnSeat");
            chipStack = viewSerializableContainer.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = viewSerializableContainer.GetItemComponent<Animator>("animEmoticon");
            // The order of cards and ranks comes from the container. Card i gets data index i, and
            // rank slots are addressed by index in UpdateRank.
            cards = new List<STCard>(viewSerializableContainer.GetItemsComponent<STCard>("cards"));
            ranks = new List<Transform>(viewSerializableContainer.GetItemsComponent<Transform>("panRanks"));


            // The side-bet child is created only after panSideBetView is resolved, because it is
            // built on that transform.
            AddChild(sideBetView = new CapsaSideBetView(this, panSideBetView));

            // Positions are captured before any show animation moves the cards, so they record the
            // designed layout.
            for (int i = 0; i < cards.Count; i++) {
                storedCardPositions.Add(cards[i].transform.localPosition);
            }

            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        /// <summary>
        /// Resets between hands. Player id, balance, avatar and the player panel stay as they are.
        /// Bet, cards, ranks, card tint, win text, status and side bet are cleared.
        /// </summary>
        public void ClearHand() {
            HideBet();
            HideAllCards();
            HideAllRanks();
            HighlightCards();
            txtWin.text = string.Empty;
            txtStatus.text = string.Empty;
            panChipWin.gameObject.SetActive(false);
            sideBetView.ClearHand();
        }

        /// <summary>
        /// Returns the seat to its empty look: the sit panel is shown, the player panel is hidden,
        /// the default avatar is set and all per-hand state is cleared.
        /// </summary>
        public void ClearView() {
            HideBet();
            HideAllCards();
            HideAllRanks();
            HighlightCards();
            txtWin.text = string.Empty;
            txtStatus.text = string.Empty;
            txtUserId.text = string.Empty;
            txtBalance.text = string.Empty;
            panSeatView.gameObject.SetActive(true);
            panChipWin.gameObject.SetActive(false);
            panBubbleChat.gameObject.SetActive(false);
            panPlayerView.gameObject.SetActive(false);
            imgAvatar.sprite = Resources.spriteDefaultAvatar;
            imgAvatarBackground.sprite = Resources.spriteNormalAvatarBackground;
            sideBetView.ClearView();
        }

        public void TakeSit(string userId, double balance, string avatar)
        {
            // Clearing first removes any leftovers from a previous occupant before the new player
            // is drawn.
            ClearView();

            txtUserId.text = userId;
            txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);

            // A null or empty avatar falls back to a URL built from the user id. Either way the
            // default sprite is passed to the loader along with the URL.
            if (string.IsNullOrEmpty(avatar))
            {
                var avatarUrl = DWGlobal.GetAvatarUrl(userId);
                DWUtilsExtension.LoadImageWWW(Controller.MonoBehaviour, avatarUrl, imgAvatar, Resources.spriteDefaultAvatar);
            }
            else
            {
                DWUtilsExtension.LoadImageWWW(Controller.MonoBehaviour, avatar, imgAvatar, Resources.spriteDefaultAvatar);
            }

            // IsMe reads txtUserId, so this line must stay after the id is written above.
            imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;
            panPlayerView.gameObject.SetActive(true);
        }

        public void StandUp()
        {
            ClearView();
        }

        /// <summary>
        /// Reveals as many cards as there are both data entries and card slots, working from the
        /// highest index down. Card i fades in while sliding from slot i-1's stored position to its
        /// current position over 0.2 seconds, after a delay of i*0.2 seconds. With 13 cards, card 3
        /// starts at 0.6 seconds from slot 2's position, and card 0 slides from its own slot. The
        /// face is set only when the tween completes. A null data entry leaves that card showing
        /// its back.
        /// </summary>
        public void ShowAllCards(List<STCard.STCardData> cardDatas, bool dummy = false)
        {
            // The loop works on a copy of the card list.
            List<STCard> tempCards = new List<STCard>(cards);
            for (int i = System.Math.Min(cardDatas.Count - 1, tempCards.Count - 1); i >= 0; i--) {
                var card = tempCards[i];
                var data = cardDatas[i];
                var oldPosition = i > 0 ? storedCardPositions[i - 1] : storedCardPositions[0];
                // The destination is read before the card is moved to its start point, so the lerp
                // ends where the card was placed.
                var curPosition = card.transform.localPosition;

                card.transform.localPosition = oldPosition;
                card.GetComponent<Image>().SetOpacity(0);
                card.gameObject.SetActive(true);
                card.ShowDummy();
                DWUtilsExtension.Tween(0, 1f, 0.2f, Ease.Linear,
                    value => {
                        card.transform.localPosition = Vector3.Lerp(oldPosition, curPosition, value);
                        card.GetComponent<Image>().SetOpacity(value);
                    },
                    () => {
                        if (data != null) {
                            card.Suit = data.suit;
                            card.Rank = data.rank;
                            if (dummy) {
                                card.ShowDummy();
                            }
                            else {
                                card.ShowOriginalCard();
                            }
                        }
                    })
                .SetDelay(i * 0.2f);
            }
        }

        /// <summary>
        /// Same card and data matching as ShowAllCards but with no motion. It sets full opacity and
        /// leaves positions untouched.
        /// </summary>
        public void ShowAllCardsImmediately(List<STCard.STCardData> cardDatas, bool dummy = false) {
            List<STCard> tempCards = new List<STCard>(cards);
            for (int i = System.Math.Min(cardDatas.Count - 1, tempCards.Count - 1); i >= 0; i--) {
                var card = tempCards[i];
                var data = cardDatas[i];

                card.gameObject.SetActive(true);
                card.GetComponent<Image>().SetOpacity(1f);
                if (data != null) {
                    card.Suit = data.suit;
                    card.Rank = data.rank;
                    if (dummy) {
                        card.ShowDummy();
                    }
                    else {
                        card.ShowOriginalCard();
                    }
                }
            }
        }

        /// <summary>
        /// Besides hiding each card, this turns it face-down so the next reveal starts from the
        /// back.
        /// </summary>
        public void HideAllCards()
        {
            foreach (var sT in cards)
            {
                sT.gameObject.SetActive(false);
                sT.ShowDummy();
            }
        }

        public void HideAllRanks()
        {
            for (int i = 0; i < ranks.Count; i++)
            {
                ranks[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only changes the faces of up to min(cards, data) cards. It does not activate hidden
        /// cards.
        /// </summary>
        public void UpdateCards(List<STCard.STCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].Suit = cardDatas[i].suit;
                cards[i].Rank = cardDatas[i].rank;
                cards[i].ShowOriginalCard();
            }
        }

        /// <summary>
        /// Does nothing if the rank slot is already active, so repeated calls for the same index
        /// are ignored until HideAllRanks. Otherwise it fades the label in over 0.5 seconds after a
        /// 0.5 second delay. An index outside ranks throws.
        /// </summary>
        public void UpdateRank(int index, string rankName)
        {
            var rank = ranks[index].gameObject;
            var text = rank.GetComponentInChildren<Text>();
            if (!rank.activeSelf)
            {
                rank.GetComponent<Image>().SetOpacity(0);
                rank.SetActive(true);
                // Matching is on the upper-cased name, and both underscore and space spellings are
                // listed. For example "full house" becomes "FULL HOUSE", which maps to the
                // full_house string. A name not listed is shown upper-cased as received.
                rankName = rankName.ToUpperInvariant();
                switch (rankName)
                {
                    case "NOTHING": rankName = DWLocalizationManager.GetString("High_card"); break;
                    case "PAIR": rankName = DWLocalizationManager.GetString("one_pair"); break;
                    case "TRIPLE": rankName = DWLocalizationManager.GetString("three_of_kinds"); break;
                    case "STRAIGHT": rankName = DWLocalizationManager.GetString("Straight"); break;
                    case "FLUSH": rankName = DWLocalizationManager.GetString("flush"); break;
                    case "DRAGON": rankName = DWLocalizationManager.GetString("DRAGON"); break;
                    case "TWO_PAIRS": rankName = DWLocalizationManager.GetString("two_pairs"); break;
                    case "FULL_HOUSE": rankName = DWLocalizationManager.GetString("full_house"); break;
                    case "FOUR_OF_A_KIND": rankName = DWLocalizationManager.GetString("four_of_kinds"); break;
                    case "STRAIGHT_FLUSH": rankName = DWLocalizationManager.GetString("Straight_flush"); break;
                    case "ROYAL_FLUSH": rankName = DWLocalizationManager.GetString("Royal_flush"); break;
                    case "TWO PAIRS": rankName = DWLocalizationManager.GetString("two_pairs"); break;
                    case "FULL HOUSE": rankName = DWLocalizationManager.GetString("full_house"); break;
                    case "FOUR OF A KIND": rankName = DWLocalizationManager.GetString("four_of_kinds"); break;
                    case "STRAIGHT FLUSH": rankName = DWLocalizationManager.GetString("Straight_flush"); break;
                    case "ROYAL FLUSH": rankName = DWLocalizationManager.GetString("Royal_flush"); break;

                }

                text.text = rankName;
                DWUtilsExtension.Tween(0, 1f, 0.5f, Ease.Linear,
                    value => rank.GetComponent<Image>().SetOpacity(value))
                .SetDelay(0.5f);
            }
        }

        /// <summary>
        /// Borrows the win-panel green for the ready status.
        /// </summary>
        public void UpdateStatusReady()
        {
            this.txtStatus.text = DWLocalizationManager.GetString("CAP_READY").ToUpperInvariant();
            this.txtStatus.color = COLOR_PAN_WINNER;
        }

        /// <summary>
        /// Borrows the loss-panel red for the wrong-arrangement status.
        /// </summary>
        public void UpdateStatusMisSet()
        {
            this.txtStatus.text = DWLocalizationManager.GetString("CAP_WRONG").ToUpperInvariant();
            this.txtStatus.color = COLOR_PAN_LOSER;
        }

        /// <summary>
        /// Clears only the text. The colour set by the last status call is kept.
        /// </summary>
        public void HideStatus()
        {
            this.txtStatus.text = string.Empty;
        }

        /// <summary>
        /// Tints every card slot, including hidden ones. ClearHand and ClearView undo this through
        /// HighlightCards.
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

        /// <summary>
        /// The 1-to-0 tween is used only as a 5-second timer whose completion hides the bubble. Its
        /// values are never used.
        /// </summary>
        public void ShowChat(string message)
        {
            Text txtMessage = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(true);
            txtMessage.text = message;

            tweenChat = DWUtilsExtension.Tween(1, 0, 5f,
                Ease.Linear,
                onComplete: () =>
                {
                    HideChat();
                });
        }

        public void HideChat()
        {
            // Killing the pending timer stops its completion from hiding a later message.
            if(tweenChat != null) {
                tweenChat.Kill();
                tweenChat = null;
            }

            Text txtMessage = panBubbleChat.GetComponentInChildren<Text>();
            panBubbleChat.gameObject.SetActive(false);
            txtMessage.text = string.Empty;
        }

        /// <summary>
        /// An emoticon name with no matching animation leaves the seat unchanged.
        /// </summary>
        public void ShowEmoticon(string pack, string emo)
        {
            RuntimeAnimatorController emoticonAnim = View.EmoticonView.GetAnimByName(emo);

            if (emoticonAnim == null) { 
            }else {
                // Stops the previous hide coroutine so it cannot turn off the new emoticon early.
                if (emoticonCoroutine != null) {
                    MonoBehaviour.StopCoroutine(emoticonCoroutine);
                }

                animEmoticon.runtimeAnimatorController = emoticonAnim;
                // Rewinds to the start so a replayed animation plays from the beginning.
                animEmoticon.ForceStateNormalizedTime(0);
                animEmoticon.gameObject.SetActive(true);
                animEmoticon.GetComponent<Image>().preserveAspect = true;

                emoticonCoroutine = MonoBehaviour.StartCoroutine(WaitforAnimatorCoroutine(animEmoticon));
            }
        }

        private IEnumerator WaitforAnimatorCoroutine(Animator anim) {
            // The wait is computed once, when the coroutine starts, from the current state's
            // length plus its normalized time on layer 0. It then hides the animEmoticon field,
            // not the anim argument.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length + anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
            animEmoticon.gameObject.SetActive(false);
        }

        public void HideEmoticon()
        {
        }

        /// <summary>
        /// Zero is treated as a draw in grey. Any other amount takes the win branch in green and is
        /// shown as its absolute value after "+ ". The yellow fee in brackets is added only when
        /// feeAmount is greater than zero, for example "+ " followed by the formatted 1500 and then
        /// the formatted 75 in brackets.
        /// </summary>
        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            panChipWin.gameObject.SetActive(true);
            string feeText = $"<color=#FBFD43FF>({Utils.ConvertToCurrencyWithoutFloating(feeAmount)})</color>";
            if (winLoseAmount == 0)
            {
                this.txtStatus.text = DWLocalizationManager.GetString("DRAW").ToUpperInvariant();
                this.txtWin.text = "+ " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
                if (feeAmount > 0) this.txtWin.text = this.txtWin.text + feeText;
                this.panChipWin.GetComponent<Image>().color = COLOR_DRAW;
                this.txtStatus.color = COLOR_DRAW;
            }
            else
            {
                this.txtStatus.text = DWLocalizationManager.GetString("P_WIN").ToUpperInvariant();
                this.txtWin.text = "+ " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
                if(feeAmount > 0) this.txtWin.text = this.txtWin.text + feeText;
                this.panChipWin.GetComponent<Image>().color = COLOR_PAN_WINNER;
                this.txtStatus.color = COLOR_PAN_WINNER;
            }
        }

        /// <summary>
        /// Always shows "- " followed by the absolute amount, so the sign of winLoseAmount does not
        /// matter.
        /// </summary>
        public void ShowLoser(double winLoseAmount, double feeAmount = 0)
        {
            panChipWin.gameObject.SetActive(true);
            string feeText = $"<color=#FBFD43FF>({Utils.ConvertToCurrencyWithoutFloating(feeAmount)})</color>";
            this.txtStatus.text = DWLocalizationManager.GetString("P_LOSE").ToUpperInvariant();
            this.txtWin.text = "- " + DW.Utils.ConvertToCurrencyWithoutFloating(System.Math.Abs(winLoseAmount));
            if (feeAmount > 0) this.txtWin.text = this.txtWin.text + feeText;
            this.panChipWin.GetComponent<Image>().color = COLOR_PAN_LOSER;
            this.txtStatus.color = COLOR_PAN_LOSER;
        }

        /// <summary>
        /// Clears only the status text. panChipWin and txtWin stay visible until ClearHand or
        /// ClearView.
        /// </summary>
        public void HideWinner()
        {
            this.txtStatus.text = string.Empty;
        }

        /// <summary>
        /// Sets faces through ChangeCard and activates the cards at once. It does not reset opacity
        /// or position the way the ShowAllCards methods do.
        /// </summary>
        public void ShowCards(List<STCard.STCardData> cardDatas, bool isDummy = false)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);

                cards[i].ChangeCard(cardDatas[i].suit, cardDatas[i].rank);
                if (isDummy)
                {
                    cards[i].ShowDummy();
                }
                else
                {
                    cards[i].ShowOriginalCard();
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
        /// When the stack is visible in the hierarchy, it is changed to zero with the flag set.
        /// Otherwise it is simply deactivated.
        /// </summary>
        public void HideBet()
        {
            _refreshBetAmount = 0;

            if (chipStack.gameObject.activeInHierarchy) {
                chipStack.ChangeAmount(0, true);
            }
            else {
                chipStack.gameObject.SetActive(false);
            }
            
        }

        public void MoveChip(Transform des, double amount)
        {
            chipStack.MoveChipsAndDespawn(chipStack.transform, des, amount, 5);
        }

        /// <summary>
        /// Skips the update while the balance text is not active in the hierarchy. Any running
        /// count is killed so two tweens do not write the text at once.
        /// </summary>
        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (!txtBalance.gameObject.activeInHierarchy) return;

            if (tweenBalance != null)
            {
                tweenBalance.Kill();
                tweenBalance = null;
            }

            if (force)
            {
                txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance);
            }
            else
            {
                // Counts from oldBalance to newBalance over 0.7 seconds. The completion callback
                // writes newBalance itself, so the text ends on the exact value.
                tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, onUpdate: value => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(value),
            onComplete: () => txtBalance.text = Utils.ConvertToCurrencyWithoutFloating(newBalance));
            }
        }

        public void ShowSideBet(string userId, double sideBetAmount)
        {
            if (sideBetView != null)
            {
                sideBetView.UpdateChallenger(userId, sideBetAmount);
                sideBetView.Show();
            }
        }

        public void HideSideBet()
        {
            if (sideBetView != null)
            {
                sideBetView.RemoveChallenger();
                sideBetView.Hide();
            }
        }

        /// <summary>
        /// Only shows a loading indicator and sends the request. The seat is redrawn elsewhere, for
        /// example through TakeSit.
        /// </summary>
        private void OnButtonSitClicked() {
            UIManage.Instance.ShowLoading(1f, true);
            Controller.Network.SendTakeSeat(seatNo);
        }
    }
}
