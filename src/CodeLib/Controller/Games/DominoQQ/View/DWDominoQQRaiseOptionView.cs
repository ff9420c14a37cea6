// Own raise chooser of the DW DominoQQ table: a slider and an input between the least and most raise, pot shortcuts, confirm sends the raise.
using System;
using UnityEngine.UI;
using UnityEngine;
using Frameworks.MVC;
using CodeLib.Controller.Common;

namespace CodeLib.Controller.Games.DominoQQ.View
{
    public class DWDominoQQRaiseOptionView : UnityTransform
    {
        public DWDominoQQView View;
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
        public Transform NumKeyBoard;

        public DWDominoQQApplication Controller
        {
            get { return View.Controller; }
        }

        DWNumberKeyBoard KeyBoard { get; set; }

        public int STEP_NORMAL_VALUE = 1;

        public double chips;
        public double pot;
        public double minchips;
        public double maxchips;

        public DWDominoQQRaiseOptionView(DWDominoQQView _view, Transform _transform) : base(_transform)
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
            NumKeyBoard = _container.GetItemComponent<Transform>("numKeyBoard");

            KeyBoard = new DWNumberKeyBoard(NumKeyBoard);
            KeyBoard.TargetInputField = inputChips;

            nodeMin.onClick.AddListener(() => OnChoiceValueOfChips("Min"));
            nodeAllIn.onClick.AddListener(() => OnChoiceValueOfChips("Max"));
            nodePot.onClick.AddListener(() => OnChoiceValueOfChips("Pot"));
            nodeHalfPot.onClick.AddListener(() => OnChoiceValueOfChips("1/2"));
            nodeThreeQuarterPot.onClick.AddListener(() => OnChoiceValueOfChips("3/4"));
            addition.onClick.AddListener(() => OnChoiceValueOfChips("Addition"));
            subtraction.onClick.AddListener(() => OnChoiceValueOfChips("Subtraction"));
            submitButton.onClick.AddListener(OnClickedConfirmRaise);
            closeButton.onClick.AddListener(OnClickedExitRaise);
            InputFieldClick.onClick.AddListener(OnClickedInputField);
        }

        public override void Awake()
        {
            slider.onValueChanged.AddListener(OnValueChipsChanged);
            inputChips.onEndEdit.AddListener(OnEndEditRaise);
        }

        public override void OnDestroy()
        {
            slider.onValueChanged.RemoveAllListeners();
            inputChips.onEndEdit.RemoveListener(OnEndEditRaise);
        }

        // The raise lies in [min, min(max, chips)]; the pot shortcuts show only where they fall inside it.
        public void SetOption(double _chips, double _pot, double _minchips, double _maxchips)
        {
            chips = Math.Max(0, _chips);
            pot = Math.Max(0, _pot);
            minchips = Math.Max(0, _minchips);
            maxchips = Math.Max(minchips, Math.Min(chips, Math.Max(0, _maxchips)));

            bool isValidChips = chips >= minchips;
            if (nodePot) nodePot.gameObject.SetActive(isValidChips && maxchips > pot && minchips < pot);
            if (nodeThreeQuarterPot) nodeThreeQuarterPot.gameObject.SetActive(isValidChips && maxchips > pot * 0.75 && pot * 0.75 > minchips);
            if (nodeHalfPot) nodeHalfPot.gameObject.SetActive(isValidChips && maxchips > pot / 2 && pot / 2 > minchips);

            slider.minValue = (float)minchips;
            slider.maxValue = (float)maxchips;
            bool fixedAmount = minchips == maxchips;
            slider.value = fixedAmount ? slider.maxValue : slider.minValue;
            slider.enabled = !fixedAmount;
            inputChips.interactable = !fixedAmount;

            OnValueChipsChanged(slider.value);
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

            double amount;
            if (!double.TryParse(inputChips.text, out amount)) amount = slider.minValue;
            amount = Math.Min(Math.Max(amount, slider.minValue), slider.maxValue);
            Controller.BetOrRaise(amount);
        }

        void OnValueChipsChanged(float value)
        {
            if (inputChips.isFocused) return;
            int valueStep = STEP_NORMAL_VALUE * (int)Math.Pow(10, Math.Floor(Math.Log(Math.Max(1, minchips), 10)) - 1);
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
            double step = Math.Max(1, Controller.Model.anteBlind);
            switch (value)
            {
                case "Min": slider.value = slider.minValue; break;
                case "Max": slider.value = slider.maxValue; break;
                case "1/2": slider.value = (float)(pot / 2); break;
                case "Pot": slider.value = (float)pot; break;
                case "3/4": slider.value = (float)(pot * 3 / 4); break;
                case "Addition": slider.value = (float)(Math.Floor((slider.value + step) / step) * step); break;
                case "Subtraction": slider.value = (float)(Math.Floor((slider.value - step) / step) * step); break;
            }
        }

        public void OnEndEditRaise(string value)
        {
            double amount;
            if (!double.TryParse(value, out amount)) amount = slider.minValue;
            amount = Math.Min(Math.Max(amount, slider.minValue), slider.maxValue);
            slider.value = (float)amount;
            inputChips.text = amount.ToString();
            KeyBoard.UpdateValue(amount);
            KeyBoard.gameObject.SetActive(false);
        }

        public void OnClickedExitRaise()
        {
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);
            KeyBoard.reset();
            KeyBoard.gameObject.SetActive(false);
        }
    }
}
