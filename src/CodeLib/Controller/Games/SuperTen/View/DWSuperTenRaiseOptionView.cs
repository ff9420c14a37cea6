// Own view: the raise panel of Super Ten (slider, amount field, Min/Max/pot buttons, confirm), as Hold'em's.
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeLib.Controller.Common;
using Frameworks.MVC;

namespace CodeLib.Controller.Games.SuperTen.View
{
    public class DWSuperTenRaiseOptionView : UnityTransform
    {
        public DWSuperTenView View;
        public InputField inputChips;
        public Slider slider;
        public Button nodeMin, nodeAllIn, nodePot, nodeHalfPot, nodeThreeQuarterPot;
        public Button submitButton, closeButton, InputFieldClick, addition, subtraction;
        public double chips, pot, minchips, maxchips;
        DWNumberKeyBoard KeyBoard;

        public DWSuperTenApplication Controller
        {
            get { return View.Controller; }
        }

        public DWSuperTenRaiseOptionView(DWSuperTenView _view, Transform _transform) : base(_transform)
        {
            View = _view;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            var c = _transform.GetComponent<ViewSerializableContainer>();
            inputChips = c.GetItemComponent<InputField>("inputChips");
            slider = c.GetItemComponent<Slider>("slider");
            nodeMin = c.GetItemComponent<Button>("nodeMin");
            nodeAllIn = c.GetItemComponent<Button>("nodeAllIn");
            nodePot = c.GetItemComponent<Button>("nodePot");
            nodeHalfPot = c.GetItemComponent<Button>("nodeHalfPot");
            nodeThreeQuarterPot = c.GetItemComponent<Button>("nodeThreeQuarterPot");
            submitButton = c.GetItemComponent<Button>("submitButton");
            closeButton = c.GetItemComponent<Button>("closeButton");
            InputFieldClick = c.GetItemComponent<Button>("inputFieldCLick");
            addition = c.GetItemComponent<Button>("addition");
            subtraction = c.GetItemComponent<Button>("subtraction");
            KeyBoard = new DWNumberKeyBoard(c.GetItemComponent<Transform>("numKeyBoard"));
            KeyBoard.TargetInputField = inputChips;

            nodeMin.onClick.AddListener(() => slider.value = slider.minValue);
            nodeAllIn.onClick.AddListener(() => slider.value = slider.maxValue);
            nodePot.onClick.AddListener(() => slider.value = (float)pot);
            nodeHalfPot.onClick.AddListener(() => slider.value = (float)(pot / 2));
            nodeThreeQuarterPot.onClick.AddListener(() => slider.value = (float)(pot * 3 / 4));
            addition.onClick.AddListener(() => Step(1));
            subtraction.onClick.AddListener(() => Step(-1));
            submitButton.onClick.AddListener(OnClickedConfirmRaise);
            closeButton.onClick.AddListener(OnClickedExitRaise);
            InputFieldClick.onClick.AddListener(() => { KeyBoard.gameObject.SetActive(true); KeyBoard.reset(); });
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

        // chips in hand, pot, and the raise range the server allows (capped at the chips in hand)
        public void SetOption(double _chips, double _pot, double _minchips, double _maxchips)
        {
            chips = Math.Max(0, _chips);
            pot = Math.Max(0, _pot);
            minchips = Math.Max(0, _minchips);
            maxchips = Math.Max(minchips, Math.Min(chips, Math.Max(0, _maxchips)));

            bool valid = chips >= minchips;
            nodePot.gameObject.SetActive(valid && maxchips > pot && minchips < pot);
            nodeThreeQuarterPot.gameObject.SetActive(valid && maxchips > pot * 0.75 && pot * 0.75 > minchips);
            nodeHalfPot.gameObject.SetActive(valid && maxchips > pot / 2 && pot / 2 > minchips);

            slider.minValue = (float)minchips;
            slider.maxValue = (float)maxchips;
            slider.enabled = inputChips.interactable = minchips != maxchips;
            slider.value = slider.minValue;
            OnValueChipsChanged(slider.value);
        }

        public void UpdatePotAmount(double potAmount)
        {
            SetOption(chips, potAmount, minchips, maxchips);
        }

        // one ante up or down
        void Step(int sign)
        {
            double ante = Math.Max(1, Controller.Model.anteBlind);
            slider.value = (float)(Math.Floor((slider.value + sign * ante) / ante) * ante);
        }

        void OnValueChipsChanged(float value)
        {
            double amount = Math.Round(slider.value, 0);
            KeyBoard.UpdateValue(amount);
            inputChips.text = amount.ToString();
        }

        public void OnEndEditRaise(string value)
        {
            double amount;
            if (!double.TryParse(value, out amount)) amount = slider.minValue;
            slider.value = (float)Math.Min(Math.Max(amount, slider.minValue), slider.maxValue);
            KeyBoard.gameObject.SetActive(false);
        }

        public void OnClickedConfirmRaise()
        {
            KeyBoard.confirmValue();
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);
            double amount;
            if (!double.TryParse(inputChips.text, out amount)) amount = slider.minValue;
            Controller.BetOrRaise(Math.Min(Math.Max(amount, slider.minValue), slider.maxValue));
        }

        public void OnClickedExitRaise()
        {
            DWSoundLoader.PlaySound("button");
            gameObject.SetActive(false);
            KeyBoard.gameObject.SetActive(false);
        }
    }
}
