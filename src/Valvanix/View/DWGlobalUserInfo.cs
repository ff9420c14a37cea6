// Own lobby view: the player's name and balance in the lobby header.
using DG.Tweening;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.View
{
    public class DWGlobalUserInfo : CodeLib.UnityTransform
    {
        private Text txtUserId;
        private Text txtBalance;
        private double shownBalance;
        private Tween balanceTween;

        public DWGlobalUserInfo(Transform _transform) : base(_transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
            txtUserId = container.GetItemComponent<Text>("txtUserId");
            txtBalance = container.GetItemComponent<Text>("txtBalance");
            txtUserId.text = DWGlobal.Instance.UserId;
        }

        // Shows the balance (counting up or down to it when animated); updateGlobal also makes it the player's balance.
        public void UpdateUserBalance(double balance, bool updateGlobal = false, float duration = 0.5f, bool animate = true)
        {
            if (updateGlobal)
                DWGlobal.Instance.Balance = balance;

            if (balanceTween != null)
                balanceTween.Kill();
            balanceTween = null;
            if (animate && duration > 0f)
                balanceTween = DOTween.To(() => shownBalance, ShowBalance, balance, duration);
            else
                ShowBalance(balance);
        }

        private void ShowBalance(double balance)
        {
            shownBalance = balance;
            txtBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(balance);
        }
    }
}
