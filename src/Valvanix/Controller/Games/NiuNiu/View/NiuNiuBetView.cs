/*
 * Holds a player's pending stake for a NiuNiu round. Chip buttons, a repeat-last-bet button and a
 * clear button build up TotalBetAmount, which is capped by the model's limits and shown in a label
 * on each change. Confirming checks the stake against the player's balance and the table's minimum
 * and maximum. Only when all three checks pass does it show a loading overlay and send the amount
 * through the game network. The view also runs a countdown on the timer label; clearing or hiding
 * it stops that countdown, deactivates the object and zeroes the stake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ralnerex.UI;
using Frameworks.MVC;
using CodeLib;
using DG.Tweening;
using Valvanix.Manager;
using Valvanix.Controller.Games.NiuNiu.Controller;
using Valvanix.Controller.Games.NiuNiu.Model;
using Valvanix.Controller.Games.NiuNiu.Network;

namespace Valvanix.Controller.Games.NiuNiu.View
{
    public class NiuNiuBetView : UnityTransform
    {
        public NiuNiuGameView View;
        public Transform panContent;
        public Text txtTotalBet;
        public Text txtTimer;
        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;
        public List<Button> betButtons;

        /// <summary>
        /// Model, controller and network are all reached through the parent game view, so they
        /// resolve to whatever that view's controller holds at call time.
        /// </summary>
        public NiuNiuGameModel Model { get { return View.Controller.Model; } }
        public NiuNiuGameController Controller { get { return View.Controller; } }
        public NiuNiuGameNetwork Network { get { return View.Controller.Network; } }

        /// <summary>
        /// Stake offered by the repeat button; it is set only at construction and through
        /// UpdateLastBet, never by confirming a bet.
        /// </summary>
        int lastBetAmount;
        int totalBetAmount;

        public int TotalBetAmount
        {
            get { return totalBetAmount; }
            private set
            {
                totalBetAmount = value;
                // The null check lets the stake be reset while the label is still unassigned, as
                // happens in the constructor.
                if (txtTotalBet != null)
                {
                    txtTotalBet.text = DW.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
                }
            }
        }

        /// <summary>
        /// Chip values, paired by index with the bet buttons.
        /// </summary>
        int[] betOptions = new int[] { 1000, 5000, 10000, 50000, 100000, 500000, 1000000 };

        public NiuNiuBetView(NiuNiuGameView view, Transform transform) : base(transform)
        {
            View = view;

            lastBetAmount = 0;
            TotalBetAmount = 0;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var sc = transform.GetComponent<ViewSerializableContainer>();
            panContent = sc.GetItemComponent<Transform>("panContent");
            txtTimer = sc.GetItemComponent<Text>("txtTimer");
            txtTotalBet = sc.GetItemComponent<Text>("txtTotalBet");
            btnLastBet = sc.GetItemComponent<Button>("btnLastBet");
            btnClearBet = sc.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = sc.GetItemComponent<Button>("btnConfirmBet");
            betButtons = new List<Button>(sc.GetItemsComponent<Button>("betButtons"));

            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(OnClearBetClicked);
            btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

            // Pairs buttons and values up to the shorter of the two lists; surplus buttons get
            // neither a listener nor a label.
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++)
            {
                // Declared inside the loop so each lambda captures its own amount rather than the
                // value from the last iteration.
                var betAmount = betOptions[i];
                var btn = betButtons[i];
                btn.onClick.AddListener(() => OnBetClicked(betAmount));

                var txtBetButton = btn.GetComponentInChildren<Text>();
                txtBetButton.text = DWUtils.Convert2UnitMoney(betAmount, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B");
            }
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Hiding also stops the timer and zeroes the stake, unlike Show, which only activates
            // the object.
            ClearHand();
        }

        Tweener tweenTimer;
        public void StartTimer(float timer)
        {
            // Skips the countdown entirely when the label isn't visible, leaving any tween already
            // running untouched.
            if (!txtTimer.gameObject.activeInHierarchy) return;

            // Kills any earlier countdown so only one tween writes to the label.
            HideTimer();
            var progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
            var junkImage = txtTimer.GetComponentInChildren<Image>();

            tweenTimer = timer.Tween(0f, timer, Ease.Linear, (value) =>
            {
                // Rounds up, so for example 3.2 seconds reads "4".
                txtTimer.text = Convert.ToString(Mathf.Ceil(value));
                progressBarColor.Progress = value / timer;
                txtTimer.color = junkImage.color;
            }, () => txtTimer.text = string.Empty);
        }

        public void HideTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }
            txtTimer.text = string.Empty;
        }

        public void ClearHand()
        {
            HideTimer();
            this.gameObject.SetActive(false);
            this.TotalBetAmount = 0;
        }

        public void ClearView()
        {
            HideTimer();
            this.gameObject.SetActive(false);
            this.TotalBetAmount = 0;
        }

        public void UpdateLastBet(int betAmount)
        {
            lastBetAmount = betAmount;
        }

        public void OnBetClicked(int betAmount)
        {
            // Adds the chip and caps the result at the maximum: with 9,000 staked, a 5,000 chip
            // and a 10,000 maximum, the stake becomes 10,000.
            TotalBetAmount = (int)Math.Min(TotalBetAmount + betAmount, Model.maxBet);
        }

        public void OnLastBetClicked()
        {
            // Replaces the stake rather than adding to it, clamping the last bet into the min–max
            // range: a last bet of 0 with a 1,000 minimum yields 1,000.
            TotalBetAmount = (int)Math.Max(Model.minBet, Math.Min(lastBetAmount, Model.maxBet));
        }

        public void OnClearBetClicked()
        {
            TotalBetAmount = 0;
        }

        public void OnConfirmBetClicked()
        {
            // Checks run in the order balance, minimum, maximum; the first failure shows its
            // localized message and returns, leaving the stake unchanged.
            if(Model.meBalance < TotalBetAmount)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, 
                    DWLocalizationManager.GetString("NOT_ENOUGH_BALANCE"),
                    UIMessageDialogActionStyle.Ok);
                return;
            }
            if(totalBetAmount < Model.minBet)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, 
                    DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"),
                    UIMessageDialogActionStyle.Ok);
                return;
            }
            if(totalBetAmount > Model.maxBet)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, 
                    DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"),
                    UIMessageDialogActionStyle.Ok);
                return;
            }
            // The stake is not cleared here; it stays until ClearView, ClearHand or the clear
            // button resets it.
            UIManage.Instance.ShowLoading(1, true);
            Network.RequestBet(TotalBetAmount);
        }
    }
}
