/*
 * Runs a quick buy-in panel. Show stores a Param, writes the formatted min, avg and max amounts
 * onto three buttons, and opens the content view with the amount buttons collapsed behind the
 * quick-buy button. Pressing quick-buy swaps that button for the amount group. Pressing an amount
 * sends it to the controller's quick buy-in and then hides the panel, which clears the labels and
 * Values. InitTrans must run before Awake, because Awake attaches listeners to the buttons that
 * InitTrans looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CodeLib;
using CodeLib.Controller.Common;
using Valvanix;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzQuickBuyView : UnityTransform
    {
        public DWPokerRazzView View;

        public Button m_quickBuy;
        public Button m_minBuy;
        public Button m_avgBuy;
        public Button m_maxBuy;
        public Transform m_contentView;
        public Transform m_actionGroup;

        /// <summary>
        /// The view reference is kept only so the Controller property can reach the game
        /// application.
        /// </summary>
        public DWPokerRazzQuickBuyView(DWPokerRazzView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }

        /// <summary>
        /// Looks each control up by its key in the ViewSerializableContainer on the same transform,
        /// so the keys must match the ones serialized there.
        /// </summary>
        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<global::Frameworks.MVC.ViewSerializableContainer>();
            m_quickBuy = container.GetItemComponent<Button>("m_quickBuy");
            m_minBuy = container.GetItemComponent<Button>("m_minBuy");
            m_avgBuy = container.GetItemComponent<Button>("m_avgBuy");
            m_maxBuy = container.GetItemComponent<Button>("m_maxBuy");

            m_contentView = container.GetItemComponent<Transform>("m_contentView");
            m_actionGroup = container.GetItemComponent<Transform>("m_actionGroup");
        }

        public DWPokerRazzApplication Controller
        {
            get { return View.Controller; }
        }

        /// <summary>
        /// Reports false when the content view is missing as well as when it is inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_contentView && m_contentView.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// A null value means no amounts are loaded, and the amount buttons ignore clicks while it
        /// stays null.
        /// </summary>
        public Param Values { get; private set; }

        public void Show(Param _params)
        {
            // A null argument returns at once and leaves the current values and visibility
            // unchanged.
            if (_params == null) return;
            Values = _params;
            _OnValidate();
            _Show();
        }

        public void Hide()
        {
            Text minBuyButtonText = m_minBuy.GetComponentInChildren<Text>();
            Text avgBuyButtonText = m_avgBuy.GetComponentInChildren<Text>();
            Text maxBuyButtonText = m_maxBuy.GetComponentInChildren<Text>();
            // If any label is missing, Hide returns before clearing Values or closing the panel.
            if (!minBuyButtonText || !avgBuyButtonText || !maxBuyButtonText) return;
            Values = null;
            minBuyButtonText.text = string.Empty;
            avgBuyButtonText.text = string.Empty;
            maxBuyButtonText.text = string.Empty;
            _Hide();
        }

        /// <summary>
        /// Hides only when the content view is active, so calling this on a closed panel does
        /// nothing.
        /// </summary>
        private void _ForceQuitQuickBuy()
        {
            if (IsActive) Hide();
        }
        private void _OnValidate()
        {
            if (Values == null) return;

            Text minBuyButtonText = m_minBuy.GetComponentInChildren<Text>();
            Text avgBuyButtonText = m_avgBuy.GetComponentInChildren<Text>();
            Text maxBuyButtonText = m_maxBuy.GetComponentInChildren<Text>();
            if (!minBuyButtonText || !avgBuyButtonText || !maxBuyButtonText) return;
            // Amounts are shown through DWUtils currency formatting without decimals, while the
            // raw doubles stay in Values for sending.
            minBuyButtonText.text = DWUtils.ConvertToCurrencyWithoutFloating(Values.minBuy);
            avgBuyButtonText.text = DWUtils.ConvertToCurrencyWithoutFloating(Values.avgBuy);
            maxBuyButtonText.text = DWUtils.ConvertToCurrencyWithoutFloating(Values.maxBuy);
        }
        /// <summary>
        /// Sends the request first and then hides, so Values is cleared only after the amount has
        /// been passed on.
        /// </summary>
        private void OnBuyClicked(double amount)
        {
            Controller.SendQuickBuyIn(amount);
            Hide();
        }

        public override void Awake()
        {
            // Each listener reads Values at click time, so the amount sent is the one from the
            // latest Show call.
            m_minBuy.onClick.AddListener(() => {
                if (Values == null) return;
                OnBuyClicked(Values.minBuy);
            });

            m_avgBuy.onClick.AddListener(() => {
                if (Values == null) return;
                OnBuyClicked(Values.avgBuy);
            });

            m_maxBuy.onClick.AddListener(() => {
                if (Values == null) return;
                OnBuyClicked(Values.maxBuy);
            });

            m_quickBuy.onClick.AddListener(_ShowBuyButtons);

        }
        /// <summary>
        /// Amount buttons lose every listener, but quick-buy loses only the handler added in Awake.
        /// </summary>
        public override void OnDestroy()
        {
            m_minBuy.onClick.RemoveAllListeners();
            m_avgBuy.onClick.RemoveAllListeners();
            m_maxBuy.onClick.RemoveAllListeners();

            m_quickBuy.onClick.RemoveListener(_ShowBuyButtons);
        }

        private void _ShowBuyButtons()
        {
            if (m_actionGroup) m_actionGroup.gameObject.SetActive(true);
            if (m_quickBuy) m_quickBuy.gameObject.SetActive(false);
        }
        private void _HideBuyButtons()
        {
            if (m_actionGroup) m_actionGroup.gameObject.SetActive(false);
            if (m_quickBuy) m_quickBuy.gameObject.SetActive(true);
        }
        /// <summary>
        /// Showing always starts in the collapsed state, with only the quick-buy button visible
        /// until it is pressed.
        /// </summary>
        private void _Show()
        {
            if (m_contentView) m_contentView.gameObject.SetActive(true);
            _HideBuyButtons();
        }
        private void _Hide()
        {
            if (m_contentView) m_contentView.gameObject.SetActive(false);
            _HideBuyButtons();
        }
        /// <summary>
        /// Only minBuy, avgBuy and maxBuy are read in this view.
        /// </summary>
        public class Param
        {
            public double minBuy, avgBuy, maxBuy, balance, chips;
        }
    }
}
