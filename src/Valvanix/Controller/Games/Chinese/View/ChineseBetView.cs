// Own view: the Chinese table's bet panel (chip buttons adding up to a bet within the table's limits, last bet, timer).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frameworks.MVC;
using Valvanix.Controller.Games.Chinese.Model;
using Valvanix.Controller.Games.Chinese.Network;
using Valvanix.Manager;
using Ralnerex.UI;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseBetView : CodeLib.UnityTransform
    {
        public ChineseGameView View;
        public ChineseGameModel Model { get { return View.Controller.Model; } }
        public ChineseGameNetworkInterface Network { get { return View.Controller.Network; } }

        public Text txtTotalBet;
        public Text txtTimer;
        public Button btnLastBet;
        public Button btnClearBet;
        public Button btnConfirmBet;
        public List<Button> betButtons;

        private readonly int[] betOptions = { 1000, 5000, 10_000, 50_000, 100_000, 500_000, 1_000_000 };
        private int lastBetAmount;
        private int totalBetAmount;
        private Tweener tweenTimer;

        public ChineseBetView(ChineseGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            txtTimer = container.GetItemComponent<Text>("txtTimer");
            txtTotalBet = container.GetItemComponent<Text>("txtTotalBet");
            btnLastBet = container.GetItemComponent<Button>("btnLastBet");
            btnClearBet = container.GetItemComponent<Button>("btnClearBet");
            btnConfirmBet = container.GetItemComponent<Button>("btnConfirmBet");
            betButtons = new List<Button>(container.GetItemsComponent<Button>("betButtons"));

            btnLastBet.onClick.AddListener(OnLastBetClicked);
            btnClearBet.onClick.AddListener(() => SetTotalBet(0));
            btnConfirmBet.onClick.AddListener(() => RequestBet(totalBetAmount));
            for (int i = 0; i < betButtons.Count && i < betOptions.Length; i++)
            {
                int amount = betOptions[i];
                betButtons[i].onClick.AddListener(() => SetTotalBet((int)Math.Min(totalBetAmount + amount, Model.maxBet)));
                betButtons[i].GetComponentInChildren<Text>().text = DWUtils.Convert2UnitMoney(amount, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B");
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

        public void StartTimer(float timer)
        {
            StopTimer();
            tweenTimer = DWUtilsExtension.Tween(timer, 0f, timer, Ease.Linear, value => txtTimer.text = Convert.ToString(Mathf.Ceil(value)),
                () => txtTimer.text = string.Empty);
        }

        private void StopTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }
            txtTimer.text = string.Empty;
        }

        public void UpdateLastBet(int betAmount)
        {
            lastBetAmount = betAmount;
        }

        public void ClearHand()
        {
            StopTimer();
            gameObject.SetActive(false);
            SetTotalBet(0);
        }

        public void ClearView()
        {
            ClearHand();
        }

        private void SetTotalBet(int amount)
        {
            totalBetAmount = amount;
            txtTotalBet.text = DW.Utils.ConvertToCurrencyWithoutFloating(amount);
        }

        private void OnLastBetClicked()
        {
            RequestBet(Math.Max(lastBetAmount, (int)Math.Floor(Model.minBet)));
        }

        private void RequestBet(int amount)
        {
            if (amount < Model.minBet)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_LESS_THAN_MIN_BET"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            if (amount > Model.maxBet)
            {
                UIManage.ShowMessageDialog(string.Empty, DWLocalizationManager.GetString("NOT_BET_MORE_THAN_MAX_BET"), UIMessageDialogActionStyle.Ok, null);
                return;
            }
            UIManage.Instance.ShowLoading(1f, true);
            Network.SendBet(amount);
        }
    }
}
