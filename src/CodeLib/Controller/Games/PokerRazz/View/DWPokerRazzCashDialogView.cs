/*
 * Runs a buy-in dialog where an amount is set with an input field, an on-screen number keyboard or
 * a slider, and is kept between a minimum buy and a maximum that Shown lowers to the balance.
 * InitTrans must run first: it finds the widgets by name in a ViewSerializableContainer, binds the
 * keyboard to the input field and wires the listeners. Shown stores a Params object that the
 * handlers read, fills the labels, starts a countdown and opens the panel. The input and slider
 * handlers update each other, and focus and keyboard-visibility checks stop them from overwriting
 * each other's value. Submitting passes the clamped amount to the Params callback, while closing
 * or the countdown ending calls the close callback.
 */
using Valvanix;
using Valvanix.Manager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System;

using Frameworks.MVC;
using CodeLib.Controller.Common;

#pragma warning disable
namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzCashDialogView : UnityTransform
    {
        // MARK: Properties
        public DWPokerRazzView View;
        /// <summary>
        /// Forwards to the owning view's controller, so View must be set (the constructor does
        /// this) before it is read.
        /// </summary>
        public DWPokerRazzApplication Controller
        {
            get { return View.Controller; }
        }
        #region CACHE
        public Transform NumKeyBoard;
        public DWNumberKeyBoard KeyBoard { get; set; }
        public Button InputFieldClick;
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
        #endregion


        public DWPokerRazzCashDialogView(DWPokerRazzView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<ViewSerializableContainer>();
            lbCurrentBalance = container.GetItemComponent<Text>("lbCurrentBalance");
            lbMaximumChips = container.GetItemComponent<Text>("lbMaximumChips");
            inputChipAmount = container.GetItemComponent<InputField>("inputChipAmount");
            sliderAmount = container.GetItemComponent<Slider>("sliderAmount");
            forGround = container.GetItemComponent<Transform>("forGround");
            content = container.GetItemComponent<Transform>("content");
            timer = container.GetItemComponent<Transform>("timer");
            lbTime = container.GetItemComponent<Text>("lbTime");
            closeButton = container.GetItemComponent<Button>("closeButton");
            submitButton = container.GetItemComponent<Button>("submitButton");
            InputFieldClick = container.GetItemComponent<Button>("inputFieldClick");
            NumKeyBoard = container.GetItemComponent<Transform>("numKeyBoard");
            // The keyboard wraps the numKeyBoard transform and writes into inputChipAmount.
            // SubscribeEvents is called last because it needs every widget found above.
            KeyBoard = new DWNumberKeyBoard(NumKeyBoard);
            KeyBoard.TargetInputField = this.inputChipAmount;
            SubscribeEvents();
        }


        /// <summary>
        /// Opens the keyboard only when it is hidden. The slider is zeroed before the text is
        /// cleared: with the keyboard still hidden, the slider handler writes MinBuy into the
        /// field, and the next line then empties it.
        /// </summary>
        public void OnClickedInputField()
        {
            if (!KeyBoard.gameObject.activeSelf)
            {
                sliderAmount.value = 0;
                inputChipAmount.text = "";
                KeyBoard.gameObject.SetActive(true);
                KeyBoard.reset();

            }
        }


		public virtual void SubscribeEvents()
        {
			// VIEW BUTTONS
			inputChipAmount.onEndEdit.AddListener( _OnInputAmountEndEdit );
			inputChipAmount.onValueChanged.AddListener( _OnInputAmountChange );

			sliderAmount.onValueChanged.AddListener( _OnSliderAmountChange );

			closeButton.onClick.AddListener(CloseDialog);
			submitButton.onClick.AddListener(OnSubmitClicked);
            InputFieldClick.onClick.AddListener(() => { OnClickedInputField(); });
        }
        /// <summary>
        /// Detaches the input field, slider, close and submit handlers that SubscribeEvents
        /// attached.
        /// </summary>
        public virtual void UnSubscribeEvents()
        {
            // VIEW BUTTONS
            inputChipAmount.onEndEdit.RemoveListener(_OnInputAmountEndEdit);
            inputChipAmount.onValueChanged.RemoveListener( _OnInputAmountChange );

			sliderAmount.onValueChanged.RemoveListener( _OnSliderAmountChange );

			closeButton.onClick.RemoveListener(CloseDialog);
			submitButton.onClick.RemoveListener(OnSubmitClicked);
            submitButton.onClick.RemoveListener(OnClickedInputField);
		}


        public void Shown( Params _params )
        {
            m_params = _params;
            // Shown changes the caller's Params object itself, so onSubmit later gets the same
            // instance. Flooring drops the fraction, e.g. 1234.56 becomes 1234.
            m_params.Balance = Math.Floor( m_params.Balance );

            lbCurrentBalance.text = DWUtils.ConvertToCurrencyWithoutFloating( _params.Balance );
            // MaxBuy is printed as passed in, because it is clamped to the balance only further
            // down.
            lbMaximumChips.text = string.Format("{0} :{1} / {2}",DWLocalizationManager.GetString("P_MinMax") + " "+ DWLocalizationManager.GetString("buyin"),_params.MinBuy.Convert2UnitMoney(),_params.MaxBuy.Convert2UnitMoney());

            PlayTimer(_params.Time);
            sliderAmount.maxValue = 1;
            sliderAmount.minValue= 0;

            sliderAmount.value = 1;
            m_params.MaxBuy = Math.Min( m_params.MaxBuy, m_params.Balance );

			// Calls the handler directly so it runs with the clamped MaxBuy, since setting the
			// slider to 1 raises no change event when it was already 1.
			_OnSliderAmountChange(1);

			// Setting the text raises onValueChanged, which syncs the keyboard and slider to this
			// amount.
			inputChipAmount.text = m_params.MaxBuy.ToString();

            _OnShow();
        }



		/// <summary>
		/// Null before Shown and after CloseDialog has run the close callback. Handlers that read
		/// it assume Shown has run.
		/// </summary>
		private Params m_params { get; set; }

        //XU LI SET AMOUNT


        public void OnSubmitClicked()
        {
            // The text is saved and restored around the keyboard calls so they cannot change the
            // amount being submitted.
            var tmp = inputChipAmount.text;
            KeyBoard.confirmValue();
            KeyBoard.reset();
            if (m_params == null) return;
            inputChipAmount.text = tmp;
            double buyAmount = m_params.MinBuy;
            // TryParse sets buyAmount to 0 on failure, replacing the MinBuy start value. The
            // clamps below then raise it to MinBuy. Example: MinBuy 100, Balance 500, text "800"
            // gives 500, and text "abc" gives 100. If Balance is below MinBuy, the result is
            // MinBuy.
            double.TryParse(inputChipAmount.text, out buyAmount);
            buyAmount = Math.Min(m_params.Balance, buyAmount);
            buyAmount = Math.Max(m_params.MinBuy, buyAmount);
            m_params.BuyAmount = buyAmount;
            m_params.onSubmit(m_params);
			_OnHide();
        }




        /// <summary>
        /// Text that does not parse is ignored. A value above MaxBuy is replaced by MaxBuy, which
        /// re-enters this handler with a value in range. Otherwise the keyboard is updated and the
        /// slider placed proportionally, e.g. MinBuy 100, MaxBuy 500, text 300 gives (300-100)/400
        /// = 0.5.
        /// </summary>
        private void _OnInputAmountChange(string value)
        {
            double buyAmount = 0;
            if (!double.TryParse(value, out buyAmount)) { }
            else
            {
                float bugAmountFloat = float.Parse(value);
                if (bugAmountFloat <= m_params.MaxBuy)
                {
                    KeyBoard.UpdateValue(buyAmount);
                    sliderAmount.value = Mathf.Clamp(Convert.ToSingle((bugAmountFloat - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)), 0, 1);
                }
                else
                {
                    inputChipAmount.text = m_params.MaxBuy.ToString();
                }
            }
            // The second clamp-and-place pass runs only while the user is typing in the field
            // itself. The slider handler ignores the resulting slider change while the field has
            // focus.
            if (!inputChipAmount.isFocused) return;

			buyAmount = m_params.MinBuy;
            if (!double.TryParse(value, out buyAmount)) { }

			buyAmount = buyAmount < 0 ? 0 : buyAmount;
			if (buyAmount < m_params.MinBuy) buyAmount = m_params.MinBuy;
			if (buyAmount > m_params.MaxBuy) buyAmount = m_params.MaxBuy;
			sliderAmount.value = Mathf.Clamp(Convert.ToSingle((buyAmount - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)),0,1);
		}
        private void _OnInputAmountEndEdit(string value)
        {
            // Runs when editing ends. It clamps the value to [MinBuy, MaxBuy], moves the slider,
            // rewrites the text in currency format (which raises onValueChanged again), and then
            // hides the keyboard.
            double buyAmount = m_params.MinBuy;
            if (!double.TryParse(value, out buyAmount)) { }

            buyAmount = buyAmount < 0 ? 0 : buyAmount;
            if (buyAmount < m_params.MinBuy) buyAmount = m_params.MinBuy;
            if (buyAmount > m_params.MaxBuy) buyAmount = m_params.MaxBuy;
            sliderAmount.value = Mathf.Clamp(Convert.ToSingle((buyAmount - m_params.MinBuy) / (m_params.MaxBuy - m_params.MinBuy)), 0, 1);
            inputChipAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(buyAmount);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }

		public const int STEP_NORMAL_VALUE = 5;
		private void _OnSliderAmountChange(float normalizeValue)
		{
            // Skipped while the field has focus so that moving the slider from code cannot
            // overwrite what the user is typing.
            if (inputChipAmount.isFocused) return;
			int step = STEP_NORMAL_VALUE;
			step = Math.Max(STEP_NORMAL_VALUE, step);

			float percent = normalizeValue;
			// The slider fraction is mapped onto [MinBuy, MaxBuy] and rounded, and amounts below
			// MaxBuy snap down to a multiple of 5. With MinBuy 100, MaxBuy 500 and 0.33, the
			// result is 232, which snaps to 230. MaxBuy itself is not snapped, so 503 stays
			// reachable.
			double amount = Math.Round( m_params.MinBuy + percent*(m_params.MaxBuy - m_params.MinBuy) );
			if( amount < m_params.MaxBuy )	amount -= amount%step;

			// The clamps undo a snap that falls below MinBuy, e.g. MinBuy 102 at 0 gives 102,
			// which snaps to 100 and is raised back to 102.
			amount = Math.Min( m_params.Balance, amount );
			amount = Math.Max( m_params.MinBuy , amount );
            if (!KeyBoard.gameObject.activeSelf)
            {
                // The text is written only while the keyboard is hidden, so the slider does not
                // replace keyboard entry. The "#" format writes an amount of 0 as an empty string.
                inputChipAmount.text = string.Format("{0:#}", amount);
                KeyBoard.UpdateValue(amount);

            }
		}



		/// <summary>
		/// Kills any running tween on content, such as the shrink started by _OnHide, and resets
		/// the scale to one before the shake plays.
		/// </summary>
		void _OnShow()
		{
            gameObject.SetActive(true);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
			if (forGround == null || content == null)
				return;
            forGround.gameObject.SetActive(true);
            content.gameObject.SetActive(true);
			content.localScale = Vector3.one;
			content.DOKill();
			content.DOShakeScale( 0.3f,1,10,90,true );
		}
		/// <summary>
		/// Hides with a shrink tween on content and stops the countdown tween so it cannot fire
		/// CloseDialog later. Hide does the same without the shrink.
		/// </summary>
		void _OnHide()
		{
			gameObject.SetActive(false);
			if( forGround == null || content == null)
				return;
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
        public void Hide()
        {
            gameObject.SetActive(false);
            if (forGround == null || content == null)
                return;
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
        // =======================================================================
        // Methods
        #region Close
        private Tween _timerTween = null;

        /// <summary>
        /// The close callback runs at most once per Shown, because m_params is cleared after it
        /// runs. A later submit then returns early.
        /// </summary>
        public void CloseDialog()
        {
            _timerTween.Kill();
            if (m_params != null && m_params.OnClose != null)
            {
                m_params.OnClose();
                m_params = null;
            }
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
            _OnHide();
        }


        #region Timer
        /// <summary>
        /// Any earlier countdown is killed first. A zero or negative time hides the timer and
        /// starts none. The tween gets timeAction, 0 and timeAction, and each update shows the
        /// floored value. On completion it calls CloseDialog, so running out of time acts like
        /// cancelling.
        /// </summary>
        public void PlayTimer(int timeAction)
        {
            _timerTween.Kill();
            if (timeAction <= 0)
                timer.gameObject.SetActive(false);
            else
            {
                if (timer)
                {
                    timer.gameObject.SetActive(true);
                }
                if (lbTime)
                {
                    _timerTween = DWUtilsExtension.Tween(timeAction, 0, timeAction, Ease.Linear, x =>
                     {
                         lbTime.text = Mathf.FloorToInt(x).ToString();

                     }, () =>
                     {
                         CloseDialog();
                         timer.gameObject.SetActive(false);

                     });
                }
            }

        }

        #endregion
        /// <summary>
        /// Params dùng để hiển thị dialog
        /// </summary>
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
                return string.Format("[DWBuyInDialog.Params: MinBuy={0}, MaxBuy={1}, Balance={2}, BuyAmount={3}, Handler={4}]",
                    MinBuy, MaxBuy, Balance, BuyAmount, onSubmit == null ? "No" : "Yes");
            }
            /// <summary>
            /// Returns the same text as ToString.
            /// </summary>
            public string GetDump()
            {
                return string.Format("[DWBuyInDialog.Params: MinBuy={0}, MaxBuy={1}, Balance={2}, BuyAmount={3}, Handler={4}]",
                    MinBuy, MaxBuy, Balance, BuyAmount, onSubmit == null ? "No" : "Yes");
            }

        }
        #endregion
    }
}
