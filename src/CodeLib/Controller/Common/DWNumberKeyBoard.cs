// Own code: an on-screen number pad building a number from key presses into an input field.
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;

namespace CodeLib.Controller.Common
{
    public class DWNumberKeyBoard : UnityTransform
    {
        private InputField valueText;

        public double value { get; private set; }

        public InputField TargetInputField { get; set; }

        public DWNumberKeyBoard(Transform transform) : base(transform)
        {
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            for (int i = 0; i <= 9; i++)
            {
                string digit = i.ToString();
                container.GetItemComponent<Button>("key" + digit).onClick.AddListener(() => AddDigit(digit));
            }
            container.GetItemComponent<Button>("keyBack").onClick.AddListener(RemoveDigit);
            container.GetItemComponent<Button>("keyEnter").onClick.AddListener(confirmValue);
            valueText = container.GetItemComponent<InputField>("valueText");
            reset();
        }

        private void AddDigit(string digit)
        {
            SetTyped(double.Parse(value + digit));
        }

        private void RemoveDigit()
        {
            string text = value.ToString();
            SetTyped(text.Length > 1 ? double.Parse(text.Substring(0, text.Length - 1)) : 0);
        }

        private void SetTyped(double typed)
        {
            UpdateValue(typed);
            confirmValue();
        }

        public void UpdateValue(double newValue)
        {
            value = newValue;
            valueText.text = newValue.ToString();
        }

        public void reset()
        {
            UpdateValue(0);
        }

        public void confirmValue()
        {
            if (TargetInputField != null) TargetInputField.text = value.ToString();
        }
    }
}
