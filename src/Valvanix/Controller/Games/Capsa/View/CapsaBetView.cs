/*
 * Drives the betting panel in the Capsa game. After InitTrans binds the widgets, each chip button
 * adds a fixed amount to a running total, capped at the room's maximum bet. The last-bet, clear
 * and confirm buttons then reuse, reset or send that amount through the controller's network
 * interface. Room limits and the network object are always reached through the parent game view's
 * controller, so this view holds no copy of them. It also runs a countdown tween that shows whole
 * seconds and fills a progress bar until the tween is killed or finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Frameworks;
using Frameworks.MVC;

using static Frameworks.Casino.STCard;
using DG.Tweening;
using Valvanix.Controller.Games.Capsa.Model;
using Valvanix.Controller.Games.Capsa.Controller;
using Valvanix.Controller.Games.Capsa.Network;
using Valvanix.Manager;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaBetView : CodeLib.UnityTransform
    {
        /// <summary>
        /// These accessors go through View.Controller on every read, so they need View to be set,
        /// as the constructor does, before any callback fires.
        /// </summary>
        public CapsaGameModel Model { get { return View.Controller.Model; } }
        public CapsaGameController Controller { get { return View.Controller; } }
        public CapsaGameNetworkInterface Network { get { return View.Controller.Network; } }

        public CapsaGameView View;

        #region Widget

        public Transform panContent;
        public Text txtTotalBet;
        public Text txtTimer;
        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;
        public List<Button> betButtons;

        #endregion

        #region Member

        /// <summary>
        /// Holds the amount of the player's previous bet; OnLastBetClicked sends it as a one-tap
        /// bet.
        /// </summary>
        private int lastBetAmount;

        private int totalBetAmount;
        public int TotalBetAmount
        {
            get
            {
                return totalBetAmount;
            }
            private set
            {
                // Every change to the total goes through this setter, so the on-screen label stays
                // in step with the stored value.
                totalBetAmount = value;
                if(txtTotalBet != null)
                {
                    txtTotalBet.text = DW.Utils.ConvertToCurrencyWithoutFloating(totalBetAmount);
                }
            }
        }

        /// <summary>
        /// Matched to betButtons by index: the first button bets 1000 and the seventh bets
        /// 1,000,000.
        /// </summary>
        private int[] betOptions = {
            1000,
            5000,
            10_000,
            50_000,
            100_000,
            500_000,
            1_000_000
        };

        private Tweener tweenTimer;

        #endregion

        #region Load Transform

        public CapsaBetView(CapsaGameView view, Transform transform) : base(transform)
        {
            this.View = view;

            lastBetAmount = 0;
            TotalBetAmount = 0;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var viewTemplate = transform.GetComponent<ViewSerializableContainer>();
            panContent = viewTemplate.GetItemComponent<Transform>("panContent");
            txtTimer = viewTemplate.GetItemComponent<Text>("txtTimer");
            txtTotalBet = viewTemplate.GetItemComponent<Text>("txtTotalBet");
            btnLastBet = viewTemplate.GetItemComponent<Button>("btnLastBet");
            btnClearBet = viewTemplate.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = viewTemplate.GetItemComponent<Button>("btnConfirmBet");

            // The bet buttons are listed in the order the container returns them, which decides
            // which button gets which betOptions entry.
            betButtons = new List<Button>(viewTemplate.GetItemsComponent<Button>("betButtons"));

            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(OnClearBetClicked);
            btnConfirmBet.onClick.AddListener(OnConfirmBetClicked);

            // Stops at whichever list is shorter, so any extra button gets no listener or label,
            // and any extra option goes unused.
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++)
            {
                // The amount is copied into a local on each pass because the lambda would
                // otherwise capture the shared loop variable i.
                var amount = betOptions[i];
                var button = betButtons[i];

                button.onClick.AddListener(() => OnBetClicked(amount));

                button.GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(
                    amount,
                    "{0:0.00}K",
                    "{0:0.00}M",
                    "{0:0.00}B"
                );
            }
        }

        #endregion

        #region Controls

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            ClearHand();
        }

        public void StartTimer(float timer)
        {
            // Does nothing while the timer text is inactive in the hierarchy, so a hidden panel
            // never starts a tween.
            if (!txtTimer.gameObject.activeInHierarchy)
                return;

            // Kills any running countdown first, so two tweens never write to the same text.
            HideTimer();

            var progressBarColor = txtTimer.GetComponent<UIProgressBarColors>();
            var junkImage = txtTimer.GetComponentInChildren<Image>();

            // Tweens the value from timer down to 0 over timer seconds. For example, with timer
            // 10, a value of 3.4 shows "4" and sets the bar's progress to 0.34. The text takes the
            // child image's color on each update, and the completion callback blanks the text.
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear,
                (float value) =>
                {
                    txtTimer.text = Convert.ToString(Mathf.Ceil(value));
                    progressBarColor.Progress = value / timer;
                    txtTimer.color = junkImage.color;
                },
                () => txtTimer.text = string.Empty
            );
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
            // ClearView below runs the same steps: it kills the timer, hides the panel and zeroes
            // the total.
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
        #endregion

        #region Callback

        public void UpdateLastBet(int betAmount)
        {
            lastBetAmount = betAmount;
        }

        public void OnBetClicked(int betAmount)
        {
            // Caps the sum at maxBet. With maxBet 20,000 and a total of 18,000, a 5,000 chip gives
            // 20,000, not 23,000.
            TotalBetAmount = (int)Math.Min(TotalBetAmount + betAmount, Model.maxBet);
        }

        public void OnLastBetClicked()
        {
            // When the stored last bet is below the minimum, it is only raised to floor(minBet)
            // and nothing is sent, so a second tap is what sends it.
            if (lastBetAmount < Model.minBet)
            {
                lastBetAmount = (int)Math.Floor(Model.minBet);
            }
            else if (lastBetAmount > Model.maxBet)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"));
            }
            else
            {
                // Sends the stored last bet, not the running total, and shows a loading overlay
                // while the server replies.
                UIManage.Instance.ShowLoading(1f, true);
                Network.SendBet(lastBetAmount);
            }
        }

        public void OnClearBetClicked()
        {
            TotalBetAmount = 0;
        }
        public void OnConfirmBetClicked()
        {
            // Checks the total against both room limits before showing the loading overlay and
            // sending the bet. The upper check still matters even though OnBetClicked caps the
            // total.
            if (totalBetAmount < Model.minBet)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            if (totalBetAmount > Model.maxBet)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"), UIMessageDialogActionStyle.Ok, null);
                return;
            }

            UIManage.Instance.ShowLoading(1f, true);
            Network.SendBet(TotalBetAmount);
        }

        #endregion
    }
}
