// Own Omaha RaiseOptionView: after its Hold'em twin DWPokerHoldemRaiseOptionView.
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Frameworks.MVC;
using CodeLib.Controller.Common;
namespace CodeLib.Controller.Games.PokerOmaha.View
{
    public class DWPokerOmahaRaiseOptionView : UnityTransform
    {
        public DWPokerOmahaView View;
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

        public DWPokerOmahaApplication Controller
        {
            get
            {
                return View.Controller;
            }
        }

        DWNumberKeyBoard KeyBoard
        {
            get;
            set;
        }

        public int STEP_NORMAL_VALUE = 1;

        public double chips;

        public double pot;

        public double minchips;

        public double maxchips;

        public DWPokerOmahaRaiseOptionView(DWPokerOmahaView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer _container = _transform.GetComponent<ViewSerializableContainer>();

            inputChips = _container.GetItemComponent<InputField>("inputChips");

            slider = _container.GetItemComponent<Slider>("slider");    

            nodeMin = _container.GetItemComponent<Button>("nodeMin");

            nodeAllIn = _container.GetItemComponent<Button>("nodeAllIn");

            nodePot = _container.GetItemComponent<Button>("nodePot");

            nodeHalfPot = _container.GetItemComponent<Button>("nodeHalfPot");

            nodeThreeQuarterPot = _container.GetItemComponent<Button>("nodeThreeQuarterPot");

            submitButton = _container.GetItemComponent<Button>("submitButton");

            closeButton = _container.GetItemComponent<Button>("closeButton");

            InputFieldClick = _container.GetItemComponent<Button>("inputFieldCLick");

            addition = _container.GetItemComponent<Button>("addition");

            subtraction = _container.GetItemComponent<Button>("subtraction");

            slideClickerBtn = _container.GetItemComponent<Button>("slideClickerBtn");

            NumKeyBoard = _container.GetItemComponent<Transform>("numKeyBoard");

            KeyBoard = new DWNumberKeyBoard(NumKeyBoard);
            KeyBoard.TargetInputField = inputChips;

            SubscribeEvents();

            if (slideClickerBtn) slideClickerBtn.onClick.AddListener(OnclickSileClicker);
        }

        public virtual void SubscribeEvents()
        {
            // Chức Năng CLick Button Giá Trị Min
            nodeMin.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Min");
            });

            // Chức Năng CLick Button Giá Trị Max
            nodeAllIn.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Max");

            });

            // Chức Năng CLick Button Giá Trị Pot
            nodePot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Pot");

            });

            // Chức Năng CLick Button Giá Trị 1/2
            nodeHalfPot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("1/2");

            });

            // Chức Năng CLick Button Giá Trị 3/4
            nodeThreeQuarterPot.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("3/4");

            });

            // Chức Năng CLick Button Xác Nhận
            submitButton.onClick.AddListener(() =>
            {
               OnClickedConfirmRaise();
            });

            // Chức Năng CLick Button Thoát
            closeButton.onClick.AddListener(() =>
            {
                OnClickedExitRaise();
                
            });


            addition.onClick.AddListener(() =>
            {
                OnChoiceValueOfChips("Addition");

            });

            subtraction.onClick.AddListener(() =>
            {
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
            chips = _chips = Math.Max(0, _chips);
            pot = _pot = Math.Max(0, _pot);
            minchips = _minchips = Math.Max(0, _minchips);
            maxchips = _maxchips = Math.Max(0, _maxchips);
            maxchips = _maxchips = Math.Max(_minchips, Math.Min(_chips, _maxchips));

            double halfpot = _pot / 2.0f;
            double halfThreePot = _pot * 0.75f;
            bool isValidChips = _chips >= _minchips;
            bool isPotRaiseValid = isValidChips && _chips >= _pot && _maxchips > _pot && _minchips < _pot;
            bool isHalfPotRaiseValid = isValidChips && _chips >= halfThreePot && _maxchips > halfThreePot && halfThreePot > _minchips;
            bool isThreeQuarterPotRaiseValid = isValidChips && _chips >= halfpot && _maxchips > halfpot && halfpot > _minchips;

            if (nodePot) nodePot.gameObject.SetActive(isPotRaiseValid);
            if (nodeThreeQuarterPot) nodeThreeQuarterPot.gameObject.SetActive(isHalfPotRaiseValid);
            if (nodeHalfPot) nodeHalfPot.gameObject.SetActive(isThreeQuarterPotRaiseValid);

            slider.minValue = (float)_minchips;
            slider.maxValue = (float)_maxchips;

            if (slider.minValue > 0 && _minchips == _maxchips)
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

            OnValueChipsChanged((float)_minchips);
        }

        public void UpdatePotAmount(double potAmount)
        {
            SetOption(chips, potAmount, minchips, maxchips);
        }

        public void OnClickedInputField()
        {
            KeyBoard.gameObject.SetActive(true);
            KeyBoard.reset();
        }

        public void OnClickedConfirmRaise()
        {
            KeyBoard.confirmValue();
            KeyBoard.reset();
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);

            double amount = slider.minValue;

            if (!double.TryParse(inputChips.text, out amount))
            {
            }

            amount = Math.Max(amount, slider.minValue);
            amount = Math.Min(amount, slider.maxValue);
            Controller.BetOrRaise(amount);
        }

        void OnValueChipsChanged(float value)
        {
            if (inputChips.isFocused) return;
            int valueStep = STEP_NORMAL_VALUE * (int)Math.Pow(10, Math.Floor(Math.Log(minchips, 10)) - 1);
            valueStep = Math.Max(STEP_NORMAL_VALUE, valueStep);

            double currentValue = Math.Round(slider.value, 0);

            if (currentValue < slider.maxValue)
                currentValue -= currentValue % valueStep;

            KeyBoard.UpdateValue(currentValue);
            inputChips.text = currentValue.ToString();
            KeyBoard.gameObject.SetActive(false);
        }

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
                    slider.value = (float)(pot * 3) / 4;
                    break;
                case "Addition":
                    slider.value = Mathf.Floor((float)((slider.value + Controller.Model.bigBlind) / Controller.Model.bigBlind)) * (float)Controller.Model.bigBlind;
                    break;
                case "Subtraction":
                    slider.value = Mathf.Floor((float)((slider.value - Controller.Model.bigBlind) / Controller.Model.bigBlind)) * (float)Controller.Model.bigBlind;
                    break;
            }
        }

        void OnInputAmountChange(string value)
        {

            float val = 0;

            if (!float.TryParse(value, out val)) return;

            if (val <= maxchips)
            {
                KeyBoard.UpdateValue(val);
            }
            else
            {
                inputChips.text = maxchips.ToString();
            }

            if (!inputChips.isFocused) return;

            double amount = slider.minValue;

            if (!double.TryParse(value, out amount))
            {
            }

            amount = Math.Max(amount, slider.minValue);
            amount = Math.Min(amount, slider.maxValue);
            slider.value = (float)amount;
        }

        public void OnEndEditRaise(string value)
        {
            double amount = slider.minValue;

            if (!double.TryParse(value, out amount))
            {
            }

            amount = Math.Max(amount, slider.minValue);
            amount = Math.Min(amount, slider.maxValue);
            slider.value = (float)amount;
            inputChips.text = global::Valvanix.DWUtils.ConvertToCurrencyWithoutFloating(amount);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }

        public void OnClickedExitRaise()
        {
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }


        public void OnclickSileClicker()
        {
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
