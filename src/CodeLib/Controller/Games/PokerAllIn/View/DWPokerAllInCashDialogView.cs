// Own All-In CashDialogView: after its Hold'em twin DWPokerHoldemCashDialogView.
using UnityEngine;
using UnityEngine.UI;
using Valvanix;
using Valvanix.Games;
using Valvanix.Manager;
using DG.Tweening;
using System;
using CodeLib.Controller.Common;
using Frameworks.MVC;

namespace CodeLib.Controller.Games.PokerAllIn.View
{
    public class DWPokerAllInCashDialogView : UnityTransform
    { 
        public DWPokerAllInView View;
        public DWPokerAllInApplication Controller { get { return View.Controller; } }
        public DWPokerAllInCashDialogView(DWPokerAllInView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }
        public const int STEP_NORMAL_VALUE = 5;

        public Transform NumKeyBoard;
        public Button InputFieldClick;
        public DWNumberKeyBoard KeyBoard { get; set; }

        public class Params
        {
            public int SeatNo { get; set; }
            public double MinBuy { get; set; }
            public double MaxBuy { get; set; }
            public double Ante { get; set; }
            public double Balance { get; set; }
            public int Time { get; set; }

            public double BuyAmount { get; set; }

            public Action<Params> onSubmit { get; set; }
            public Action OnClose { get; set; }
            public override string ToString()
            {
                return string.Format("[DWBuyInDialog.Params: MinBuy={0}, MaxBuy={1}, Balance={2}, BuyAmount={3}, Handler={4}]", MinBuy, MaxBuy, Balance, BuyAmount, onSubmit == null ? "No" : "Yes");
            }
            public string GetDump()
            {
                return string.Format("[DWBuyInDialog.Params: MinBuy={0}, MaxBuy={1}, Balance={2}, BuyAmount={3}, Handler={4}]", MinBuy, MaxBuy, Balance, BuyAmount, onSubmit == null ? "No" : "Yes");
            }
        }
        private Params m_params { get; set; }

        public Text lbCurrentBalance;
        public Text lbMaximumChips;
        public InputField inputChipAmount;
        public Slider sliderAmount;
        public Transform forGround;
        public Transform content;
        public Button closeButton;
        public Button submitButton;
        public Transform timer;
        public Text lbTime;

        Tween _timerTween = null;
        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer _container = _transform.GetComponent<ViewSerializableContainer>();
            lbCurrentBalance = _container.GetItemComponent<Text>("lbCurrentBalance");
            lbMaximumChips = _container.GetItemComponent<Text>("lbMaximumChips");
            inputChipAmount = _container.GetItemComponent<InputField>("inputChipAmount");
            sliderAmount = _container.GetItemComponent<Slider>("sliderAmount");
            forGround = _container.GetItemComponent<Transform>("forGround");
            content = _container.GetItemComponent<Transform>("content");
            timer = _container.GetItemComponent<Transform>("timer");
            lbTime = _container.GetItemComponent<Text>("lbTime");
            closeButton = _container.GetItemComponent<Button>("closeButton");
            submitButton = _container.GetItemComponent<Button>("submitButton");
            InputFieldClick = _container.GetItemComponent<Button>("inputFieldClick");
            NumKeyBoard = _container.GetItemComponent<Transform>("numKeyBoard");
            KeyBoard = new DWNumberKeyBoard(NumKeyBoard);
            KeyBoard.TargetInputField = inputChipAmount;
            SubscribeEvents();
        }
        public virtual void SubscribeEvents()
        {
            inputChipAmount.onEndEdit.AddListener(_OnInputAmountEndEdit);
            inputChipAmount.onValueChanged.AddListener(_OnInputAmountChange);
            sliderAmount.onValueChanged.AddListener(_OnSliderAmountChange);
            closeButton.onClick.AddListener(CloseDialog);
            submitButton.onClick.AddListener(OnSubmitClicked);
            InputFieldClick.onClick.AddListener(() => { OnClickedInputField(); });
        }

        public void OnClickedInputField()
        {
            if (!KeyBoard.gameObject.activeSelf)
            {
                sliderAmount.value = 0;
                inputChipAmount.text = "";
                KeyBoard.gameObject.SetActive(true);
                KeyBoard.reset();
                return;
            }
        }

        public virtual void UnSubscribeEvents()
        {
            inputChipAmount.onEndEdit.RemoveListener(_OnInputAmountEndEdit);
            inputChipAmount.onValueChanged.RemoveListener(_OnInputAmountChange);
            sliderAmount.onValueChanged.RemoveListener(_OnSliderAmountChange);
            closeButton.onClick.RemoveListener(CloseDialog);
            submitButton.onClick.RemoveListener(OnSubmitClicked);
            submitButton.onClick.RemoveListener(OnClickedInputField);
        }

        public void Shown(Params _params)
        {
            m_params = _params;
            m_params.Balance = Math.Floor(m_params.Balance);
            lbCurrentBalance.text = DWUtils.ConvertToCurrencyWithoutFloating(_params.Balance);
            lbMaximumChips.text = string.Format("{0} :{1} / {2}",
                (DWLocalizationManager.GetString("P_MinMax") + " " + DWLocalizationManager.GetString("buyin")),
                DWUtils.Convert2UnitMoney(_params.MinBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
                DWUtils.Convert2UnitMoney(_params.MaxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
            PlayTimer(_params.Time);
            sliderAmount.maxValue = 1;
            sliderAmount.minValue = 0;
            sliderAmount.value = 1;
            m_params.MaxBuy = Math.Min(m_params.MaxBuy, m_params.Balance);
            _OnSliderAmountChange(1f);
            inputChipAmount.text = m_params.MaxBuy.ToString();
            _OnShow();
        }

        #region Actions

        public void OnSubmitClicked()
        {
            string text = inputChipAmount.text;

            KeyBoard.confirmValue();
            KeyBoard.reset();
            if (m_params == null) return;
            inputChipAmount.text = text;
            double value = m_params.MinBuy;
            if (!double.TryParse(inputChipAmount.text, out value))
            {
            }
            value = Math.Min(m_params.Balance, value);
            value = Math.Max(m_params.MinBuy, value);
            m_params.BuyAmount = value;
            m_params.onSubmit(m_params);
            _OnHide();
        }

        #endregion
        #region Inputfield

        private void _OnInputAmountChange(string value)
        {
            double v = 0;
            if (double.TryParse(value, out v))
            {
                var a = float.Parse(value);
                if (a <= m_params.MaxBuy)
                {
                    KeyBoard.UpdateValue(v);
                    sliderAmount.value = Mathf.Clamp(Convert.ToSingle((a - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)), 0, 1);
                }
                else
                {
                    inputChipAmount.text = m_params.MaxBuy.ToString();
                }
            }
            if (inputChipAmount.isFocused == false) return;
            
                v = m_params.MinBuy;
                if (!double.TryParse(value, out v))
                {
                }
                v = v < 0 ? 0 : v;
                //limit value
                if (v < m_params.MinBuy)
                    v = m_params.MinBuy;
                if (v > m_params.MaxBuy)
                    v = m_params.MaxBuy;
                //update slider
            sliderAmount.value = Mathf.Clamp(Convert.ToSingle((v - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)), 0, 1);
        }

        private void _OnInputAmountEndEdit(string value)
        {
            double v = m_params.MinBuy;
            if (!double.TryParse(value, out v))
            {
            }
            v = v < 0 ? 0 : v;
            //limit value
            if (v < m_params.MinBuy)
                v = m_params.MinBuy;
            if (v > m_params.MaxBuy)
                v = m_params.MaxBuy;
            //update slider
            sliderAmount.value = Mathf.Clamp(Convert.ToSingle((v - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)), 0, 1);
            inputChipAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(v);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }

        private void _OnSliderAmountChange(float normalizeValue)
        {
            if (inputChipAmount.isFocused == true) return;
            var STEP_VALUE = STEP_NORMAL_VALUE;
            STEP_VALUE = Math.Max(STEP_NORMAL_VALUE, STEP_VALUE);
            float v = normalizeValue;
            double val = Math.Round(m_params.MinBuy + v * (m_params.MaxBuy - m_params.MinBuy));
            if (val < m_params.MaxBuy)
                val -= val % STEP_VALUE;
            val = Math.Min(m_params.Balance, val);
            val = Math.Max(m_params.MinBuy, val);
            //buy text
            if (KeyBoard.gameObject.activeSelf == false)
            {
                inputChipAmount.text = string.Format("{0:#}", val);
                KeyBoard.UpdateValue(val);
            }
        }

        #endregion

        #region Show Hide

        private void _OnShow()
        {
            this.gameObject.SetActive(true);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
            if (forGround != null && content != null)
            {
                forGround.gameObject.SetActive(true);
                content.gameObject.SetActive(true);
                content.localScale = Vector3.one;
                content.DOKill();
                content.DOShakeScale(0.3f);
            }
        }

        private void _OnHide()
        {
            this.gameObject.SetActive(false);
            if (forGround != null && content != null)
            {
                forGround.gameObject.SetActive(false);
                timer.gameObject.SetActive(false);
                content.gameObject.SetActive(false);
                content.DOKill();
                content.DOScale(Vector3.zero, 0.3f);
                if (_timerTween != null)
                {
                    _timerTween.Kill();
                    _timerTween = null;
                }
            }
        }
        public void Hide()
        {
            this.gameObject.SetActive(false);
            if (forGround != null && content != null)
            {
                forGround.gameObject.SetActive(false);
                timer.gameObject.SetActive(false);
                content.gameObject.SetActive(false);
                content.DOKill();
                if (_timerTween != null)
                {
                    _timerTween.Kill();
                    _timerTween = null;
                }
            }
        }
        public void CloseDialog()
        {
            _timerTween.Kill();
            if (m_params != null)
            {
                if (m_params.OnClose != null)
                {
                    m_params.OnClose();
                    m_params = null;
                }
            }
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
            _OnHide();
        }

        #endregion
        #region Other
        public void PlayTimer(int timeAction)
        {
            _timerTween.Kill();
            if (timeAction <= 0)
            {
                timer.gameObject.SetActive(false);
            }
            else
            {
                if (timer)
                {
                    timer.gameObject.SetActive(true);
                }
                if (lbTime)
                {
                    _timerTween = DWUtilsExtension.Tween(timeAction,
                        0,
                        timeAction,
                        Ease.Linear,
                        x => { lbTime.text = Mathf.FloorToInt(x).ToString(); },
                        () =>
                        {
                            CloseDialog();
                            timer.gameObject.SetActive(false);
                        }
                        );
                }
            }
        }
        #endregion
    }
}
