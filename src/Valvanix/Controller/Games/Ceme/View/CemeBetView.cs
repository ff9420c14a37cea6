/*
 * Lets the player build a bet from a fixed ladder of chip amounts, shows the running total and a
 * countdown, and sends either the built total or the remembered last bet to the server. InitTrans
 * binds the widgets from the container and wires every button. Chip clicks grow TotalBetAmount,
 * clamped by the player's buy-in and the table maximum. Confirm and last-bet clicks check the
 * amount against Model.minBuy and Model.maxBuy, then raise the loading overlay and call
 * Network.SendBet. Model, Controller and Network all reach through the parent CemeGameView, so
 * View must be set before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using CodeLib;

using Ralnerex.UI;
using Frameworks.MVC;

using Valvanix.Manager;
using Valvanix.Common;
using Valvanix.Controller.Games.Ceme.Model;
using Valvanix.Controller.Games.Ceme.Network;
using Valvanix.Controller.Games.Ceme.Controller;

namespace Valvanix.Controller.Games.Ceme.View
{
    public class CemeBetView: UnityTransform
    {
        public CemeGameView View;
        public Transform panContent;
        public Text txtTotalBet;
        public Text txtTimer;
        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;
        public List<Button> betButtons;

        /// <summary>
        /// Amount replayed by the last-bet button and by DoLastBet. After construction only
        /// UpdateLastBet changes it, so until then it is 0 and fails any positive minimum.
        /// </summary>
        int lastBetAmount;
        int totalBetAmount;
        /// <summary>
        /// Holds the running countdown so HideTimer can kill it before a new one starts or when the
        /// panel closes.
        /// </summary>
        Tweener tweenTimer;

        /// <summary>
        /// Chip values, paired by index with betButtons in InitTrans.
        /// </summary>
        private int[] betOptions = {1000, 5000, 10000, 50000, 100000, 500000, 1000000};

        public CemeGameModel Model {
            get {
                return View.Controller.Model;
            }
        }

        public CemeGameController Controller {
            get {
                return View.Controller;
            }
        }

        public CemeGameNetworkInterface Network {
            get {
                return View.Controller.Network;
            }
        }

        /// <summary>
        /// Setting the total also refreshes the label. The null check lets the total be set while
        /// txtTotalBet is still unbound.
        /// </summary>
        public int TotalBetAmount {
            get {
                return totalBetAmount;
            }
            private set {
                totalBetAmount = value;
                if (txtTotalBet != null) {
                    txtTotalBet.text = global::DW.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
                }
            }
        }

        public CemeBetView(CemeGameView view, Transform transform) : base(transform) {
            View = view;

            lastBetAmount = 0;
            TotalBetAmount = 0;
        }

        public override void InitTrans (Transform transform)
        {
            base.InitTrans (transform);

            var root = transform.GetComponent <ViewSerializableContainer>();
            panContent = root.GetItemComponent<Transform>("panContent");
            txtTimer = root.GetItemComponent<Text>("txtTimer");
            txtTotalBet = root.GetItemComponent<Text>("txtTotalBet");
            btnLastBet = root.GetItemComponent<Button>("btnLastBet");
            btnClearBet = root.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = root.GetItemComponent<Button>("btnConfirmBet");
            betButtons = new List<Button>(root.GetItemsComponent<Button>("betButtons"));

            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(OnClearBetClicked);
            btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

            // Stops at the shorter of the two lists, so extra buttons stay unwired and extra
            // options go unused. betAmount is copied into a per-iteration local so each lambda
            // keeps its own value. Capturing the loop counter instead would make every button read
            // the value the counter has after the loop ends.
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++) {
                int betAmount = betOptions[i];
                Button button = betButtons[i];
                button.onClick.AddListener(() => OnBetClicked(betAmount));
                button.GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(betAmount, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B");
            }
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hiding goes through ClearHand, so it also stops the timer and zeroes the pending total.
        /// </summary>
        public void Hide() {
            ClearHand();
        }

        public void ShowTimer(float timer) {
            // No countdown is started while the timer label is inactive in the hierarchy.
            if (txtTimer.gameObject.activeInHierarchy == false)
                return;

            // Kills any earlier countdown so two tweens never write the label at once.
            HideTimer();

            var progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
            var junkImage = txtTimer.GetComponentInChildren<Image>();

            // Each update shows the value rounded up and sets the progress colour to value /
            // timer. With timer 10 and value 4.2, the label reads 5 and progress is 0.42. The
            // label then copies the child image's colour, and completion blanks the text.
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear,
                value => {
                    txtTimer.text = Convert.ToString(Mathf.Ceil(value));
                    progressBarColor.Progress = value / timer;
                    txtTimer.color = junkImage.color;
                },
                () => txtTimer.text = string.Empty);
        }

        public void HideTimer() {
            if (tweenTimer != null) {
                tweenTimer.Kill();
                tweenTimer = null;
            }
            txtTimer.text = string.Empty;
        }

        /// <summary>
        /// Reset between hands: stops the countdown, hides the panel and zeroes the built total,
        /// but keeps lastBetAmount for a later replay.
        /// </summary>
        public void ClearHand() {
            HideTimer();
            gameObject.SetActive(false);
            TotalBetAmount = 0;
        }

        /// <summary>
        /// Runs the same steps as ClearHand, and lastBetAmount is again left as it is.
        /// </summary>
        public void ClearView() {
            HideTimer();
            gameObject.SetActive(false);
            TotalBetAmount = 0;
        }

        public void UpdateLastBet(int betAmount) {
            lastBetAmount = betAmount;
        }

        /// <summary>
        /// Silent form of the last-bet button. It returns false without a dialog when lastBetAmount
        /// lies outside [minBuy, maxBuy]. Otherwise it shows the loading overlay, sends the amount
        /// and returns true.
        /// </summary>
        public bool DoLastBet() {
            if (lastBetAmount < Model.minBuy)
                return false;

            if (lastBetAmount > Model.maxBuy)
                return false;

            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(lastBetAmount);
            return true;
        }

        /// <summary>
        /// Adds the chip, then clamps first to the player's buy-in and then to the table maximum.
        /// Example: total 3000, chip 5000, buyIn 6000 and maxBuy 50000 give min(8000, 6000) = 6000,
        /// then min(6000, 50000) = 6000. There is no lower clamp here, because minBuy is checked
        /// only on confirm.
        /// </summary>
        void OnBetClicked(int betAmount) {
            float cappedAmount = (int)Math.Min(TotalBetAmount + betAmount, Model.Me.buyIn);
            TotalBetAmount = (int)Math.Min(cappedAmount, Model.maxBuy);
        }

        /// <summary>
        /// Uses the same bounds as DoLastBet, but each failure shows a localized message dialog
        /// instead of returning a result.
        /// </summary>
        void OnLastBetClicked() {
            if (lastBetAmount < Model.minBuy) {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null,
                    null,
                    "General");
            } else if (lastBetAmount > Model.maxBuy) {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null,
                    null,
                    "General");
            } else {
                UIManage.IsLoadingModelVisible = true;
                Network.SendBet(lastBetAmount);
            }
        }

        /// <summary>
        /// Only the pending total is cleared; nothing is sent.
        /// </summary>
        void OnClearBetClicked() {
            TotalBetAmount = 0;
        }

        /// <summary>
        /// Sends the built total only if it lies within [minBuy, maxBuy], inclusive. A total of 0
        /// after a clear fails the minimum check whenever minBuy is positive.
        /// </summary>
        void OnConfirmBetClicked() {
            if (totalBetAmount < Model.minBuy) {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null,
                    null,
                    "General");
            } else if (totalBetAmount > Model.maxBuy) {
                UIManage.ShowMessageDialog(
                    string.Empty,
                    DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"),
                    UIMessageDialogActionStyle.Ok,
                    null,
                    null,
                    "General");
            } else {
                // The overlay is raised before the send and is not lowered anywhere in this class.
                UIManage.IsLoadingModelVisible = true;
                Network.SendBet(TotalBetAmount);
            }
        }
    }
}
