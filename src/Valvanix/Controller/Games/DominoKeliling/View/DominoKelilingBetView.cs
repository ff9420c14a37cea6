/*
 * Runs the bet panel. Chip buttons add fixed amounts to a running total, which is capped by the
 * player's buy-in and by the table maximum. The confirm and last-bet buttons check an amount
 * against the table minimum and maximum, then send it to the network. The total lives in one
 * field, and its property setter also refreshes the total label, so every change should go through
 * TotalBetAmount. InitTrans must run before the buttons or timer are used, because it fetches them
 * and wires their listeners. A countdown tween drives the timer text and bar, and clearing the
 * panel kills it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using CodeLib;
using Frameworks.MVC;
using Frameworks.Casino;
using Frameworks.MVC.UI;
using Valvanix.Controller.Games.DominoKeliling.Model;
using Valvanix.Controller.Games.DominoKeliling.Network;
using Valvanix.Controller.Games.DominoKeliling.Controller;
using Ralnerex.UI;
using Valvanix.Manager;
using DG.Tweening;

namespace Valvanix.Controller.Games.DominoKeliling.View
{
    public class DominoKelilingBetView : UnityTransform
    {
        public DominoKelilingGameView View;
        public Transform panContent;
        public Text txtTotalBet;
        public Text txtTimer;
        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;
        public List<Button> betButtons;

        /// <summary>
        /// Chip values in button order: the first bet button adds 1000, the second 5000, and so on.
        /// </summary>
        int[] betOptions = new int[] { 1000, 5000, 10000, 50000, 100000 };
        /// <summary>
        /// Used by the last-bet button and DoLastBet. It stays 0 until UpdateLastBet is called, and
        /// 0 then fails the minimum check whenever minBuy is above 0.
        /// </summary>
        int lastBetAmount = 0;
        int totalBetAmount = 0;
        public int TotalBetAmount
        {
            get { return totalBetAmount; }
            // The setter is private, so only this class changes the total. The label is written
            // only when it was found.
            private set
            {
                totalBetAmount = value;
                if (txtTotalBet != null)
                {
                    txtTotalBet.text = global::DW.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
                }
            }
        }
        /// <summary>
        /// These go through View.Controller on every access, so View and its controller must be set
        /// before any of them is read.
        /// </summary>
        public DominoKelilingGameModel Model { get { return View.Controller.Model; } }
        public DominoKelilingGameController Controller { get { return View.Controller; } }
        public DominoKelilingGameNetworkInterface Network { get { return View.Controller.Network; } }
        Tweener tweenTimer = null;

        public DominoKelilingBetView(DominoKelilingGameView view, Transform transform) : base(transform)
        {
            View = view;
            lastBetAmount = 0;
            TotalBetAmount = 0;
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var serializedViews = transform.GetComponent<ViewSerializableContainer>();
            panContent = serializedViews.GetItemComponent<Transform>("panContent");
            txtTimer = serializedViews.GetItemComponent<Text>("txtTimer");
            txtTotalBet = serializedViews.GetItemComponent<Text>("txtTotalBet");
            btnLastBet = serializedViews.GetItemComponent<Button>("btnLastBet");
            btnClearBet = serializedViews.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = serializedViews.GetItemComponent<Button>("btnConfirmBet");
            betButtons = new List<Button>(serializedViews.GetItemsComponent<Button>("betButtons"));
            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(OnClearBetClicked);
            btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

            // Stops at the shorter of betButtons and betOptions, so buttons past the fifth get no
            // listener or label.
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++)
            {
                // Held in a local so each listener keeps its own amount.
                var betAmount = betOptions[i];
                var btn = betButtons[i];
                btn.onClick.AddListener(() => { OnBetClicked(betAmount); });
                // Labels the button from the same amount it adds, using the K, M and B format
                // strings passed here.
                btn.GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(betAmount, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B");
            }
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            ClearHand();
        }
        /// <summary>
        /// Restarts the countdown: any running tween is killed first, then a value is tweened from
        /// timer to 0. Each step shows the value's ceiling, so 2.3 reads as 3, and sets the bar to
        /// value / timer, which is 0.5 when 5 of 10 remain. Each step also copies the child image's
        /// colour to the text, and the text is emptied when the tween completes.
        /// </summary>
        public void ShowTimer(float timer)
        {
            HideTimer();
            UIProgressBarColors progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
            Image junkImage = txtTimer.GetComponentInChildren<Image>();
            tweenTimer = DWUtilsExtension.Tween(timer, 0, timer, Ease.Linear, (value) =>
            {
                txtTimer.text = Convert.ToString(Mathf.Ceil(value));
                progressBarColor.Progress = (value / timer);
                txtTimer.color = junkImage.color;
            }, () => txtTimer.text = string.Empty);
        }
        /// <summary>
        /// Works with no tween running: the null check skips Kill, and the label is still cleared.
        /// </summary>
        public void HideTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }
            txtTimer.text = string.Empty;
        }
        /// <summary>
        /// ClearView and Hide take the same steps: stop the timer, deactivate the panel and zero
        /// the total. lastBetAmount is kept across these calls.
        /// </summary>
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
            lastBetAmount = betAmount;
        }
        /// <summary>
        /// Applies the same limits as the last-bet button but shows no dialog. It returns false and
        /// leaves the reaction to the caller. On true, the loading overlay is shown before the bet
        /// is sent.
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
        void OnBetClicked(int betAmount)
        {
            // Adds the chip, then caps the result first at the player's buy-in and then at the
            // table maximum. For example, a total of 8000 plus a 5000 chip, with a buy-in of 12000
            // and a max of 20000, gives 12000. No minimum is applied here; that check happens on
            // confirm.
            var totalBet = (int)Math.Min(TotalBetAmount + betAmount, Model.Me.buyIn);
            TotalBetAmount = (int)Math.Min(totalBet, Model.maxBuy);
        }
        void OnLastBetClicked()
        {
            if (lastBetAmount < Model.minBuy)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"));
                return;
            }
            if (lastBetAmount > Model.maxBuy)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(lastBetAmount);
        }
        void OnClearBetClicked()
        {
            TotalBetAmount = 0;
        }
        /// <summary>
        /// An out-of-range total shows a localized message instead of being sent. The total is not
        /// cleared after a send.
        /// </summary>
        void OnConfirmBetClicked()
        {
            if (totalBetAmount < Model.minBuy)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"));
                return;
            }
            if (totalBetAmount > Model.maxBuy)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"));
                return;
            }
            UIManage.IsLoadingModelVisible = true;
            Network.SendBet(TotalBetAmount);
        }
    }
}
