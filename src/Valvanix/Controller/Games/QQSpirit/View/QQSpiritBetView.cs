/*
 * Lets the player build a bet from fixed chip buttons, send it, or repeat an earlier bet, and
 * shows a countdown while betting is open. InitTrans resolves the UI by key from the
 * ViewSerializableContainer and wires every button, so it must run before ShowTimer, HideTimer or
 * any handler touches those fields. Chip clicks only change the local total. Confirm, repeat-bet
 * and DoLastBet check an amount against the model's minBuy and maxBuy, then raise the loading
 * overlay and send the amount through Network.
 */
using Ralnerex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using CodeLib;
using Valvanix.Manager;
using Valvanix.Controller.Games.QQSpirit.Model;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.QQSpirit.Network;

namespace Valvanix.Controller.Games.QQSpirit.View
{
    public class QQSpiritBetView : UnityTransform
    {
        public QQSpiritGameView View;
        /// <summary>
        /// Model, Controller and Network are read through View.Controller on every access, so View
        /// must be set before any of them is used.
        /// </summary>
        public QQSpiritGameModel Model { get { return View.Controller.Model; } }
        public QQSpiritGameController Controller { get { return View.Controller; } }
        public QQSpiritGameNetworkInterface Network { get { return View.Controller.Network; } }

        #region UI Component
        public Transform panContent;
        public Text txtTotalBet;
        public Text txtTimer;

        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;

        public List<Button> betButtons;
        #endregion

        /// <summary>
        /// Chip values are paired with betButtons by position in InitTrans; whichever list is
        /// longer has its extra entries ignored.
        /// </summary>
        int[] betOptions = new int[] { 1000, 5000, 10000, 50000, 100000, 500000, 1000000 };

        /// <summary>
        /// Set only by UpdateLastBet and read by the repeat-bet paths. It starts at 0, so a repeat
        /// bet before any update is rejected whenever minBuy is above zero.
        /// </summary>
        int lastBetAmount;

        int totalBetAmount;

        public int TotalBetAmount
        {
            get
            {
                return totalBetAmount;
            }
            // Every assignment also refreshes the label, but the label is skipped while
            // txtTotalBet is still unassigned.
            private set
            {
                totalBetAmount = value;
                if (txtTotalBet != null)
                {
                    txtTotalBet.text = DW.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
                }
            }
        }

        Tweener tweenTimer;

        public QQSpiritBetView(QQSpiritGameView view, Transform transform) : base(transform)
        {
            this.View = view;

            lastBetAmount = 0;
            TotalBetAmount = 0;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var viewContainer = transform.GetComponent<Frameworks.MVC.ViewSerializableContainer>();

            panContent = viewContainer.GetItemComponent<Transform>("panContent");
            txtTimer = viewContainer.GetItemComponent<Text>("txtTimer");
            txtTotalBet = viewContainer.GetItemComponent<Text>("txtTotalBet");

            btnLastBet = viewContainer.GetItemComponent<Button>("btnLastBet");
            btnClearBet = viewContainer.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = viewContainer.GetItemComponent<Button>("btnConfirmBet");

            betButtons = new List<Button>(viewContainer.GetItemsComponent<Button>("betButtons"));

            /* Event Handlers */
            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(OnClearBetClicked);
            btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

            #region Bet Buttons Init
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++)
            {
                // A fresh local on each pass, so each button's lambda captures its own chip value
                // rather than a shared loop variable.
                int betAmount = betOptions[i];
                
                var betButton = betButtons[i];
                betButton.onClick.AddListener(() => OnBetClicked(betAmount));
                betButton.GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(betAmount, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B");
            }

            #endregion
        }

        #region API Functions
		public void Show() 
        {
            gameObject.SetActive(true);
        }

		public void Hide() 
        {
            // Hiding is a full reset: it stops the countdown, deactivates the object and zeroes
            // the total.
            ClearHand();
        }

        public void ShowTimer(float timer)
        {
            // No countdown is started while the timer text is inactive in the hierarchy.
            if (!txtTimer.gameObject.activeInHierarchy)
                return;

            // Kills any running countdown first, so only one tween ever writes the timer text.
            HideTimer();

            var progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
            var junkImage = txtTimer.GetComponentInChildren<Image>();

            tweenTimer = timer.Tween(0, timer, Ease.Linear, (value) => 
            {
                // Shows the value rounded up and sets progress to value/timer; with timer 10 and
                // value 3.2, the text reads "4" and progress is 0.32.
                txtTimer.text = System.Convert.ToString(Mathf.Ceil(value));
                progressBarColor.Progress = value / timer;
                // The text colour is copied from the child Image on every update.
                txtTimer.color = junkImage.color;
            }, () =>
            {
                txtTimer.text = string.Empty;
            });
        }

        public void HideTimer()
        {
            // Safe to call when no countdown is running; the text is blanked either way.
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
            gameObject.SetActive(false);
            TotalBetAmount = 0;
        }

        public void ClearView()
        {
            HideTimer();
            gameObject.SetActive(false);
            TotalBetAmount = 0;
        }

        public void UpdateLastBet(int betAmount)
        {
            this.lastBetAmount = betAmount;
        }

        /// <summary>
        /// Same range check as OnLastBetClicked, but silent: it returns false instead of showing a
        /// dialog, and true once the bet is sent.
        /// </summary>
        public bool DoLastBet()
        {
            if (lastBetAmount < Model.minBuy)
            {
                return false;
            }
            
            if (lastBetAmount > Model.maxBuy)
            {
                return false;
            }

            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(lastBetAmount);
            return true;
        }

        #endregion

        #region UI Event Handlers

        void OnBetClicked(int betAmount)
        {
            // The total is clamped first to the player's buy-in and then to maxBuy. For example,
            // total 8000 + chip 5000 with buyIn 10000 and maxBuy 50000 gives min(13000, 10000) =
            // 10000, then min(10000, 50000) = 10000.
            float newBetAmount = (int)Math.Min(TotalBetAmount + betAmount, Model.Me.buyIn);
            TotalBetAmount = (int)Math.Min(newBetAmount, Model.maxBuy);
        }

        void OnLastBetClicked()
        {
            if (lastBetAmount < Model.minBuy)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null, null, "General");
                return;
            }
            
            if (lastBetAmount > Model.maxBuy)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"),
                 UIMessageDialogActionStyle.Ok,
                 null, null, "General");
                return;
            }

            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(lastBetAmount);
        }

        void OnClearBetClicked()
        {
            // Only the local total is reset; nothing is sent.
            TotalBetAmount = 0;
        }

        void OnConfirmBetClicked()
        {
            // Both bounds are inclusive. With minBuy 1000, a total of 0 shows the minimum-bet
            // message and returns without sending.
            if (totalBetAmount < Model.minBuy)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null, null, "General");
                return;
            }
            if (totalBetAmount > Model.maxBuy)
            {
                UIManage.ShowMessageDialog(
                    string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null, null, "General");
                return;
            }
            // The loading overlay goes up before the send; this class never lowers it.
            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(TotalBetAmount);
        }  
        #endregion
    }
}
