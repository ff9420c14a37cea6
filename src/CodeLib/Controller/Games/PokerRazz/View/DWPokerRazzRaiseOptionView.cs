/*
 * Drives the raise-amount panel. SetOption clamps the player's chips, pot and raise limits, shows
 * only the pot-fraction buttons whose amount lies strictly inside the allowed range, and sets the
 * slider range. The slider, the text field and the number keyboard are kept in step through
 * handlers: preset and plus/minus buttons move the slider, and the slider's change handler rounds
 * the value down to a step and writes it into the field. Typing moves the slider only while the
 * field is focused, and ending an edit clamps and formats the text. InitTrans builds the keyboard
 * and subscribes the buttons, and Awake wires the slider and field events, so InitTrans must run
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using CodeLib;
using CodeLib.Controller.Common;
using Valvanix;

namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzRaiseOptionView : UnityTransform
    {
        public DWPokerRazzView View;

        public InputField inputChips;
        public Slider slider;

        public Button nodeMin;
        public Button nodeAllIn;
        public Button nodePot;
        public Button nodeHalfPot;
        public Button nodeThreeQuarterPot;

        public Button submitButton;
        public Button closeButton;
        public Button InputFieldClick;
        public Button addition;
        public Button subtraction;
        public Button slideClickerBtn;

        public Transform NumKeyBoard;

        /// <summary>
        /// These four fields hold the clamped values from the last SetOption call, and
        /// UpdatePotAmount reuses them.
        /// </summary>
        public double chips;
        public double pot;
        public double minchips;
        public double maxchips;
        /// <summary>
        /// Base unit that the slider rounding step is multiplied from. It also serves as the
        /// smallest step allowed.
        /// </summary>
        public int STEP_NORMAL_VALUE = 1;

        public DWPokerRazzApplication Controller
        {
            get { return View.Controller; }
        }

        private DWNumberKeyBoard KeyBoard { get; set; }

        public DWPokerRazzRaiseOptionView(DWPokerRazzView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var container = _transform.GetComponent<global::Frameworks.MVC.ViewSerializableContainer>();
            inputChips = container.GetItemComponent<InputField>("inputChips");
            slider = container.GetItemComponent<Slider>("slider");
            nodeMin = container.GetItemComponent<Button>("nodeMin");
            nodeAllIn = container.GetItemComponent<Button>("nodeAllIn");
            nodePot = container.GetItemComponent<Button>("nodePot");
            nodeHalfPot = container.GetItemComponent<Button>("nodeHalfPot");
            nodeThreeQuarterPot = container.GetItemComponent<Button>("nodeThreeQuarterPot");
            submitButton = container.GetItemComponent<Button>("submitButton");
            closeButton = container.GetItemComponent<Button>("closeButton");
            InputFieldClick = container.GetItemComponent<Button>("inputFieldCLick");
            addition = container.GetItemComponent<Button>("addition");
            subtraction = container.GetItemComponent<Button>("subtraction");
            slideClickerBtn = container.GetItemComponent<Button>("slideClickerBtn");
            NumKeyBoard = container.GetItemComponent<Transform>("numKeyBoard");

            // The keyboard wraps the numKeyBoard transform and is pointed at inputChips as its
            // target field.
            KeyBoard = new DWNumberKeyBoard(NumKeyBoard);
            KeyBoard.TargetInputField = inputChips;

            SubscribeEvents();

            // slideClickerBtn에 이벤트 리스너 추가
            if (slideClickerBtn)
                slideClickerBtn.onClick.AddListener(OnclickSileClicker);
        }

        /// <summary>
        /// The string keys passed here must match the case labels in OnChoiceValueOfChips, or the
        /// press falls through to the default case and does nothing.
        /// </summary>
        public virtual void SubscribeEvents()
        {
            nodeMin.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Min");
            });
            nodeAllIn.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Max");
            });
            nodePot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Pot");
            });
            nodeHalfPot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("1/2");
            });
            nodeThreeQuarterPot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("3/4");
            });

            submitButton.onClick.AddListener(() => {
                OnClickedConfirmRaise();
            });

            closeButton.onClick.AddListener(() =>
            {
                OnClickedExitRaise();
            });
            addition.onClick.AddListener(() => {
                OnChoiceValueOfChips("Addition");
            });
            subtraction.onClick.AddListener(() => {
                OnChoiceValueOfChips("Subtraction");
            });

            InputFieldClick.onClick.AddListener(() =>
            {
                OnClickedInputField();
            });
        }

        public override void Awake()
        {
            slider.onValueChanged.AddListener(OnValueChipsChanged);
            inputChips.onEndEdit.AddListener(OnEndEditRaise);
            inputChips.onValueChanged.AddListener(OnInputAmountChange);
        }

        public override void OnDestroy()
        {
            slider.onValueChanged.RemoveAllListeners();
            inputChips.onEndEdit.RemoveListener(OnEndEditRaise);
            inputChips.onValueChanged.RemoveListener(OnInputAmountChange);
        }

        public void SetOption(double _chips, double _pot, double _minchips, double _maxchips)
        {
            // Negative inputs are raised to 0 before any comparison.
            this.chips = _chips = Math.Max(0, _chips);
            this.pot = _pot = Math.Max(0, _pot);
            this.minchips = _minchips = Math.Max(0, _minchips);
            this.maxchips = _maxchips = Math.Max(0, _maxchips);
            // Caps the maximum at the chips held but never below the minimum. With chips 500, min
            // 100 and max 800 the result is 500. With chips 50 and min 100 it becomes 100.
            this.maxchips = _maxchips = Math.Max(_minchips, Math.Min(_chips, _maxchips)); // 명확하게 최대 칩은 가진 돈(최소칩) 이하이다.

            double halfPotAmount = _pot / 2f;
            double threeQuarterPotAmount = _pot * 3 / 4f;
            // Each pot preset needs its amount strictly above the minimum and strictly below the
            // maximum. With pot 400, min 100, max 500 and chips 500, the pot (400), 3/4 (300) and
            // 1/2 (200) buttons all show. With pot 80 none show, because every amount falls below
            // the minimum.
            bool isRaise = _chips >= _minchips;
            bool isPotAvailable = isRaise && (_chips >= _pot && _maxchips > _pot && _minchips < _pot);
            bool isThreeQuarterPotAvailable = isRaise && (_chips >= threeQuarterPotAmount && _maxchips > threeQuarterPotAmount && threeQuarterPotAmount > _minchips);
            bool isHalfPotAvailable = isRaise && (_chips >= halfPotAmount && _maxchips > halfPotAmount && halfPotAmount > _minchips);

            if (nodePot)                nodePot.gameObject.SetActive(isPotAvailable);
            if (nodeThreeQuarterPot)    nodeThreeQuarterPot.gameObject.SetActive(isThreeQuarterPotAvailable);
            if (nodeHalfPot)            nodeHalfPot.gameObject.SetActive(isHalfPotAvailable);

            slider.minValue = (float)_minchips;
            slider.maxValue = (float)_maxchips;

            // When the minimum equals the maximum and is positive, the only option is all-in. The
            // slider is pinned at the maximum and disabled, and typing is blocked.
            if (slider.minValue > 0 && _minchips == _maxchips)              // all in일 경우
            {
                slider.minValue = 0;
                slider.value = slider.maxValue;
                slider.enabled = false;
                inputChips.interactable = false;
            }
            else
            {
                slider.value = slider.minValue;
                slider.enabled = true;
                inputChips.interactable = true;
            }

            // The handler ignores its argument and reads slider.value, which was set just above.
            OnValueChipsChanged((float)_minchips);
        }

        /// <summary>
        /// Reruns the whole setup with the stored limits, so the slider jumps back to the minimum
        /// (or to the maximum for all-in), and button visibility is recomputed for the new pot.
        /// </summary>
        public void UpdatePotAmount(double potAmount)
        {
            SetOption(chips, potAmount, minchips, maxchips);
        }

        public void OnClickedInputField()
        {
            KeyBoard.gameObject.SetActive(true);
            KeyBoard.reset();
        }

        /// <summary>
        /// Commits and resets the keyboard, plays the click sound and closes the panel.
        /// </summary>
        public void OnClickedConfirmRaise()
        {
            KeyBoard.confirmValue();
            KeyBoard.reset();
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);

            // If parsing fails, TryParse sets the value to 0, and the Max clamp below lifts it to
            // the slider minimum. The same pattern appears in the two field handlers further down.
            double inputValue = this.slider.minValue;
            if (!double.TryParse(inputChips.text, out inputValue))
            {
            }
            inputValue = Math.Max(inputValue, (double)this.slider.minValue);
            inputValue = Math.Min(inputValue, (double)this.slider.maxValue);
        }

        private void OnValueChipsChanged(float value)
        {
            // Skipped while the user is typing, so slider moves caused by typed input do not
            // overwrite the text being edited.
            if (inputChips.isFocused) return;

            // The step is one tenth of the largest power of ten not above minchips. Minchips 2500
            // gives 10^(3-1) = 100. Minchips 5 gives 10^-1, which truncates to 0 and is lifted to
            // 1. Minchips 0 gives a log of negative infinity, a power of 0, and so 1 as well.
            int stepValue = STEP_NORMAL_VALUE * (int)(Math.Pow(10, Math.Floor(Math.Log(this.minchips, 10)) - 1));
            stepValue = Math.Max(STEP_NORMAL_VALUE, stepValue);

            // Values below the maximum are cut down to a multiple of the step, while the maximum
            // itself stays exact, so all-in is never rounded away. With step 100, a slider value
            // of 3456.7 rounds to 3457 and then becomes 3400.
            double roundedValue = Math.Round(slider.value, 0);
            if (roundedValue < slider.maxValue)
                roundedValue -= roundedValue % stepValue;

            KeyBoard.UpdateValue(roundedValue);
            inputChips.text = roundedValue.ToString();
            // Any slider change closes the keyboard.
            KeyBoard.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each case only sets slider.value. The Unity Slider clamps that into its range and raises
        /// onValueChanged when the value changes, which in turn updates the text.
        /// </summary>
        public void OnChoiceValueOfChips(string value)
        {
            switch (value)
            {
                case "Min":
                    slider.value = slider.minValue;
                    break;
                case "Max":
                    slider.value = slider.maxValue;
                    break;
                case "1/2":
                    slider.value = (float)pot / 2;
                    break;
                case "Pot":
                    slider.value = (float)pot;
                    break;
                case "3/4":
                    slider.value = (float)((pot * 3) / 4); // float 형변환 명시
                    break;
                case "Addition":
                    // Snaps to the next multiple of the big blind above the current value, and
                    // Subtraction snaps to the one below. With a big blind of 20 and a value of
                    // 130, Addition gives floor(150/20)*20 = 140 and Subtraction gives
                    // floor(110/20)*20 = 100.
                    slider.value = Mathf.Floor((slider.value + (float)Controller.Model.bigBlind) / (float)Controller.Model.bigBlind) * (float)Controller.Model.bigBlind;
                    break;
                case "Subtraction":
                    slider.value = Mathf.Floor((slider.value - (float)Controller.Model.bigBlind) / (float)Controller.Model.bigBlind) * (float)Controller.Model.bigBlind;
                    break;
                default:
                    break;
            }
        }
        private void OnInputAmountChange(string value)
        {
            float inputValue = 0f;
            // Text that does not parse counts as 0. Anything above maxchips is replaced in the
            // field by maxchips instead of being passed to the keyboard.
            if (!float.TryParse(value, out inputValue)) inputValue = 0f;
            if (inputValue <= maxchips)
            {
                KeyBoard.UpdateValue(inputValue);
            }
            else
            {
                inputChips.text = maxchips.ToString();
            }

            // 인풋값 변경에 따른 슬라이더 자동 연동
            if (!this.inputChips.isFocused) return;

            // Typed values are clamped to the slider range before moving the slider, so partial or
            // oversized input cannot push it out of bounds.
            double inputValueSlider = this.slider.minValue;
            if (!double.TryParse(value, out inputValueSlider))
            {
            }
            inputValueSlider = Math.Max(inputValueSlider, (double)this.slider.minValue);
            inputValueSlider = Math.Min(inputValueSlider, (double)this.slider.maxValue);
            this.slider.value = (float)inputValueSlider;
        }

        /// <summary>
        /// Clamps the finished entry into the slider range, moves the slider to it, rewrites the
        /// text with currency formatting and closes the keyboard.
        /// </summary>
        public void OnEndEditRaise(string value)
        {
            double inputValue = this.slider.minValue;
            if (!double.TryParse(value, out inputValue))
            {
            }
            inputValue = Math.Max(inputValue, (double)this.slider.minValue);
            inputValue = Math.Min(inputValue, (double)this.slider.maxValue);
            this.slider.value = (float)inputValue;
            this.inputChips.text = DWUtils.ConvertToCurrencyWithoutFloating(inputValue);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes the panel without reading the entered amount.
        /// </summary>
        public void OnClickedExitRaise()
        {
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }

        public void OnclickSileClicker()
        {
            // 클릭한 위치가 슬라이더 핸들의 위치보다 위에 있으면 Addition, 아래에 있으면 Subtraction
            if (Input.mousePosition.y > slider.handleRect.position.y)
            {
                OnChoiceValueOfChips("Addition");
            }
            else
            {
                OnChoiceValueOfChips("Subtraction");
            }
        }
    }
}
