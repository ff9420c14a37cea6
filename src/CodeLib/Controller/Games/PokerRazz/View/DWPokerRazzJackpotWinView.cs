/*
 * Shows a jackpot winner popup with the winner's name and the amount won. It then hides itself
 * after a timed tween sequence. The constructor makes sure the transform has an EmptyBehaviour and
 * assigns it to MonoBehaviour. InitTrans resolves the panel and its two texts by name from a
 * ViewSerializableContainer. Show fills in the texts and starts the animation. The animation's
 * completion callback deactivates the panel again, and Hide can also do this sooner.
 */
using DG.Tweening;
using Valvanix;
using Frameworks.MVC;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzJackPotWinView : UnityTransform
    {
        public Transform m_jackPotWinView;

        public Text m_userWinInfo;
        public Text m_userWinMoney;

        public DWPokerRazzJackPotWinView(Transform _transform) : base(_transform)
        {
            // The existing EmptyBehaviour is reused if there is one. Otherwise one is added, so
            // the transform ends up with exactly the component this view uses.
            MonoBehaviour = _transform.GetComponent<global::Valvanix.View.EmptyBehaviour>();
            if (MonoBehaviour == null)
                MonoBehaviour = _transform.gameObject.AddComponent<global::Valvanix.View.EmptyBehaviour>();
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);

            var serContainer = _transform.GetComponent<ViewSerializableContainer>();

            // Each lookup uses the field's name as its key in the container.
            m_jackPotWinView = serContainer.GetItemComponent<Transform>("m_jackPotWinView");
            m_userWinInfo = serContainer.GetItemComponent<Text>("m_userWinInfo");
            m_userWinMoney = serContainer.GetItemComponent<Text>("m_userWinMoney");
        }

        public void Show(string _userName, double _jackPotMoney, string _prizeName)
        {
            if (m_jackPotWinView == null || m_userWinInfo == null || m_userWinMoney == null)
                return;

            // An empty name or an amount of zero or less leaves the popup untouched and hidden.
            if (string.IsNullOrEmpty(_userName) || _jackPotMoney <= 0)
                return;

            m_userWinInfo.text = $"{_userName}";
            m_userWinMoney.text = DWUtils.ConvertToCurrencyWithoutFloating(_jackPotMoney);

            m_jackPotWinView.gameObject.SetActive(true);



            ShowWinJackpotAnim();
        }


        public void Hide()
        {
            if (m_jackPotWinView == null)
                return;

            if (!m_jackPotWinView.gameObject.activeSelf)
                return;

            m_jackPotWinView.gameObject.SetActive(false);
        }

        public void ShowWinJackpotAnim()
        {
            m_jackPotWinView.gameObject.SetActive(true);
            m_jackPotWinView.gameObject.SetActive(true);

            // Both steps scale to 1 over one second each. With the panel already at scale 1, this
            // keeps it visible for about two seconds before the completion callback hides it. Hide
            // does not stop this sequence.
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(m_jackPotWinView.DOScale(1, 1))
                .Append(m_jackPotWinView.DOScale(1, 1))
            .OnComplete(() =>
            {
                m_jackPotWinView.gameObject.SetActive(false);
            });
        }




    }
}
