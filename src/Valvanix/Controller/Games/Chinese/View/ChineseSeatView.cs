// Own view: one seat of the Chinese poker table (player, 13 cards in three rows, ranks, units gained, swap status, cannon).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.Casino;
using Frameworks.MVC;
using CodeLib;
using CodeLib.Base.Extensions;
using Valvanix.Controller.Games.Chinese.Controller;
using Valvanix.Controller.Games.Chinese.Logic;
using Valvanix.Controller.Games.Chinese.Model;
using Valvanix.Manager;
using Valvanix.View;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseSeatView : UnityTransform
    {
        public ChineseGameView View;
        public ChineseResources Resources { get { return View.Resources; } }
        public ChineseGameController Controller { get { return View.Controller; } }
        public ChineseSeatModel SeatModel { get { return Controller.GetSeatBySeatNo(seatNo); } }
        public bool IsMe { get { return txtUserId.text == DWGlobal.Instance.UserId; } }

        public int seatNo;
        public Text txtWin;
        public Text txtStatus;
        public Text txtUserId;
        public Text txtBalance;
        public Text txtGainedTotal;
        public Transform panChipWin;
        public Transform panSeatView;
        public Transform panPlayerView;
        public Transform panBubbleChat;
        public Image imgAvatarBackground;
        public Image imgAvatar;
        public Button btnSit;
        public Animator animEmoticon;
        public STChipStack chipStack;
        public List<STCard> cards;
        public List<Transform> ranks;
        public List<Text> unitGains;
        public ChineseCanonView CanonView;

        public readonly Color COLOR_PAN_WINNER = new Color32(23, 117, 0, 255);
        public readonly Color COLOR_PAN_LOSER = new Color32(209, 67, 67, 255);
        public readonly Color COLOR_DRAW = new Color32(100, 100, 100, 255);

        private Tweener tweenChat;
        private Tweener tweenBalance;
        private Coroutine emoticonCoroutine;
        private List<Vector3> storedCardPositions = new List<Vector3>();
        private double refreshBetAmount = 0;

        public ChineseSeatView(ChineseGameView view, int seatNo, Transform transform) : base(transform)
        {
            View = view;
            this.seatNo = seatNo;
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public static implicit operator bool(ChineseSeatView seatView)
        {
            return !ReferenceEquals(seatView, null);
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            txtWin = container.GetItemComponent<Text>("txtWin");
            txtStatus = container.GetItemComponent<Text>("txtStatus");
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtGainedTotal = container.GetItemComponent<Text>("txtGainedTotal");
            panChipWin = container.GetItemComponent<Transform>("panChipWin");
            panSeatView = container.GetItemComponent<Transform>("panSeatView");
            panPlayerView = container.GetItemComponent<Transform>("panPlayerView");
            panBubbleChat = container.GetItemComponent<Transform>("panBubbleChat");
            imgAvatarBackground = container.GetItemComponent<Image>("imgAvatarBackground");
            imgAvatar = container.GetItemComponent<Image>("imgAvatar");
            btnSit = container.GetItemComponent<Button>("btnSeat");
            chipStack = container.GetItemComponent<STChipStack>("panChipStack");
            animEmoticon = container.GetItemComponent<Animator>("animEmoticon");
            cards = new List<STCard>(container.GetItemsComponent<STCard>("cards"));
            ranks = new List<Transform>(container.GetItemsComponent<Transform>("panRanks"));
            unitGains = new List<Text>(container.GetItemsComponent<Text>("unitGains"));
            AddChild(CanonView = new ChineseCanonView(container.GetItemComponent<Transform>("panCanon")));

            for (int i = 0; i < cards.Count; i++)
            {
                storedCardPositions.Add(cards[i].transform.localPosition);
            }
            btnSit.onClick.AddListener(OnButtonSitClicked);
        }

        public void ClearHand()
        {
            HideBet();
            HideAllCards();
            HideAllRanks();
            HideStatus();
            txtWin.text = string.Empty;
            txtGainedTotal.text = string.Empty;
            panChipWin.gameObject.SetActive(false);
            CanonView.Hide();
        }

        public void ClearView()
        {
            ClearHand();
            txtUserId.text = string.Empty;
            txtBalance.text = string.Empty;
            panSeatView.gameObject.SetActive(true);
            panBubbleChat.gameObject.SetActive(false);
            panPlayerView.gameObject.SetActive(false);
            imgAvatar.sprite = Resources.spriteDefaultAvatar;
            imgAvatarBackground.sprite = Resources.spriteNormalAvatarBackground;
        }

        public void TakeSit(string userId, double balance, string avatar)
        {
            ClearView();
            txtUserId.text = userId;
            txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(balance);
            string avatarUrl = string.IsNullOrEmpty(avatar) ? DWGlobal.GetAvatarUrl(userId) : avatar;
            DWUtilsExtension.LoadImageWWW(Controller.MonoBehaviour, avatarUrl, imgAvatar, Resources.spriteDefaultAvatar);
            imgAvatarBackground.sprite = IsMe ? Resources.spriteMeAvatarBackground : Resources.spriteNormalAvatarBackground;
            panPlayerView.gameObject.SetActive(true);
        }

        public void StandUp()
        {
            ClearView();
        }

        public void ShowAllCards(List<STCard.STCardData> cardDatas, bool dummy = false, bool force = false)
        {
            for (int i = Math.Min(cardDatas.Count, cards.Count) - 1; i >= 0; i--)
            {
                var card = cards[i];
                var data = cardDatas[i];
                card.gameObject.SetActive(true);
                if (force)
                {
                    card.transform.localPosition = storedCardPositions[i];
                    card.GetComponent<Image>().SetOpacity(1f);
                    ShowCard(card, data, dummy);
                    continue;
                }
                var fromPosition = storedCardPositions[i > 0 ? i - 1 : 0];
                var toPosition = storedCardPositions[i];
                card.transform.localPosition = fromPosition;
                card.GetComponent<Image>().SetOpacity(0);
                card.ShowDummy();
                DWUtilsExtension.Tween(0, 1f, 0.1f, Ease.Linear, value =>
                {
                    card.transform.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
                    card.GetComponent<Image>().SetOpacity(value);
                }, () => ShowCard(card, data, dummy)).SetDelay(i * 0.1f);
            }
        }

        private void ShowCard(STCard card, STCard.STCardData data, bool dummy)
        {
            if (data == null) return;
            card.Suit = data.suit;
            card.Rank = data.rank;
            if (dummy) card.ShowDummy();
            else card.ShowOriginalCard();
        }

        public void UpdateCards(List<STCard.STCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                cards[i].gameObject.SetActive(true);
                ShowCard(cards[i], cardDatas[i], false);
            }
        }

        // Drops the first cards of the hand (the ones given up in the swap), then calls back to deal their replacements.
        public void DropCard(int count, Action onComplete)
        {
            for (int i = 0; i < count && i < cards.Count; i++)
            {
                var card = cards[i];
                DWUtilsExtension.Tween(1f, 0, 0.3f, Ease.Linear, value => card.GetComponent<Image>().SetOpacity(value),
                    () => card.gameObject.SetActive(false));
            }
            DWUtilsExtension.Tween(0, 1f, 0.35f, Ease.Linear, null, () => onComplete?.Invoke());
        }

        public void ResetCardPos()
        {
            for (int i = 0; i < cards.Count && i < storedCardPositions.Count; i++)
            {
                cards[i].transform.localPosition = storedCardPositions[i];
            }
        }

        public void HideAllCards()
        {
            foreach (var card in cards)
            {
                card.gameObject.SetActive(false);
                card.ShowDummy();
            }
        }

        public void HideAllRanks()
        {
            foreach (var rank in ranks) rank.gameObject.SetActive(false);
            foreach (var unit in unitGains) unit.text = string.Empty;
        }

        public void UpdateRank(int index, string rankName)
        {
            if (index >= ranks.Count) return;
            var rank = ranks[index].gameObject;
            rank.SetActive(true);
            string natural = ChineseGameLogic.getNaturalNameByString(rankName);
            rank.GetComponentInChildren<Text>().text = natural != rankName.ToUpper() ? natural : DWLocalizationManager.GetString(rankName);
        }

        // Units won or lost at a showdown stage: the three settings go beside their row (front, middle, back), every stage updates the total.
        public void UpdateUnitGained(ChineseGameLogic.ShowdownStage stage, double unitWinLose, double unitTotal)
        {
            int row = stage == ChineseGameLogic.ShowdownStage.FrontSetting ? 0 : stage == ChineseGameLogic.ShowdownStage.MiddleSetting ? 1
                : stage == ChineseGameLogic.ShowdownStage.BackSetting ? 2 : -1;
            if (row >= 0 && row < unitGains.Count)
            {
                unitGains[row].text = string.Format("{0}{1}", unitWinLose > 0 ? "+" : "", unitWinLose);
            }
            SetGainedTotal(string.Format("{0}:{1}{2}", DWLocalizationManager.GetString("P_TOTAL"), unitTotal > 0 ? "+" : "", unitTotal));
        }

        public void SetGainedTotal(string text)
        {
            txtGainedTotal.text = text;
        }

        public void HideStatus()
        {
            txtStatus.text = string.Empty;
        }

        public void UpdateStatusReady()
        {
            txtStatus.text = DWLocalizationManager.GetString("P_READY").ToUpperInvariant();
            txtStatus.color = COLOR_PAN_WINNER;
        }

        public void UpdateStatusMisSet()
        {
            txtStatus.text = DWLocalizationManager.GetString("P_WRONG").ToUpperInvariant();
            txtStatus.color = COLOR_PAN_LOSER;
        }

        public void UpdateStatusSwap(bool isSwapCard)
        {
            txtStatus.text = DWLocalizationManager.GetString(isSwapCard ? "SWAP" : "NO_SWAP").ToUpperInvariant();
            txtStatus.color = COLOR_DRAW;
        }

        public void ShowWinnner(double winLoseAmount, double feeAmount = 0)
        {
            ShowResult(winLoseAmount == 0 ? "DRAW" : "P_WIN", "+ ", winLoseAmount, feeAmount, winLoseAmount == 0 ? COLOR_DRAW : COLOR_PAN_WINNER);
        }

        public void ShowLoser(double winLoseAmount, double feeAmount = 0)
        {
            ShowResult("P_LOSE", "- ", winLoseAmount, feeAmount, COLOR_PAN_LOSER);
        }

        private void ShowResult(string status, string sign, double amount, double fee, Color color)
        {
            panChipWin.gameObject.SetActive(true);
            txtStatus.text = DWLocalizationManager.GetString(status).ToUpperInvariant();
            txtWin.text = sign + DW.Utils.ConvertToCurrencyWithoutFloating(Math.Abs(amount));
            if (fee > 0) txtWin.text += string.Format("<color=#FBFD43FF>({0})</color>", DW.Utils.ConvertToCurrencyWithoutFloating(fee));
            panChipWin.GetComponent<Image>().color = color;
            txtStatus.color = color;
        }

        public void ShowBet(double betAmount)
        {
            chipStack.ChangeAmount(betAmount, false);
            refreshBetAmount = betAmount;
        }

        public void refreshChipStack()
        {
            ShowBet(refreshBetAmount);
        }

        public void HideBet()
        {
            refreshBetAmount = 0;
            if (chipStack.gameObject.activeInHierarchy) chipStack.ChangeAmount(0, true);
            else chipStack.gameObject.SetActive(false);
        }

        public void UpdateBalance(double oldBalance, double newBalance, bool force = false)
        {
            if (tweenBalance != null)
            {
                tweenBalance.Kill();
                tweenBalance = null;
            }
            if (force)
            {
                txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance);
                return;
            }
            tweenBalance = DWUtilsExtension.Tween(oldBalance, newBalance, 0.7f, Ease.Linear,
                value => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(value),
                () => txtBalance.text = DW.Utils.ConvertToCurrencyWithoutFloating(newBalance));
        }

        public void ShowChat(string message)
        {
            if (tweenChat != null) tweenChat.Kill();
            panBubbleChat.gameObject.SetActive(true);
            panBubbleChat.GetComponentInChildren<Text>().text = message;
            tweenChat = DWUtilsExtension.Tween(1, 0, 5f, Ease.Linear, null, () => panBubbleChat.gameObject.SetActive(false));
        }

        public void ShowEmoticon(string pack, string emo)
        {
            RuntimeAnimatorController emoticonAnim = View.EmoticonView.GetAnimByName(emo);
            if (emoticonAnim == null) return;
            if (emoticonCoroutine != null) MonoBehaviour.StopCoroutine(emoticonCoroutine);
            animEmoticon.runtimeAnimatorController = emoticonAnim;
            animEmoticon.ForceStateNormalizedTime(0);
            animEmoticon.gameObject.SetActive(true);
            emoticonCoroutine = MonoBehaviour.StartCoroutine(HideEmoticonAfterAnimation());
        }

        private IEnumerator HideEmoticonAfterAnimation()
        {
            var state = animEmoticon.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForSeconds(state.length + state.normalizedTime);
            animEmoticon.gameObject.SetActive(false);
        }

        private void OnButtonSitClicked()
        {
            UIManage.Instance.ShowLoading(1f, true);
            Controller.Network.SendTakeSeat(seatNo);
        }
    }

    // Own view: the cannon of a seat, shooting at another seat when that seat is scooped (its animation picks the direction).
    public class ChineseCanonView : UnityTransform
    {
        public Animator animCanon;
        private Coroutine hideCoroutine;

        public ChineseCanonView(Transform transform) : base(transform)
        {
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            animCanon = transform.GetComponent<Animator>();
        }

        public void Shoot(Transform target, RuntimeAnimatorController anim)
        {
            if (hideCoroutine != null) MonoBehaviour.StopCoroutine(hideCoroutine);
            animCanon.runtimeAnimatorController = anim;
            animCanon.ForceStateNormalizedTime(0);
            gameObject.SetActive(true);
            hideCoroutine = MonoBehaviour.StartCoroutine(HideAfterShot());
        }

        private IEnumerator HideAfterShot()
        {
            yield return new WaitForSeconds(Math.Max(animCanon.GetCurrentAnimatorStateInfo(0).length, 1f));
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
