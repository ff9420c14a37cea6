// Own MVC framework: an input field that notifies "<notification>@change" with its text to its controller.
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.MVC.UI
{
    public class InputFieldView : MVCView
    {
        public InputField field
        {
            get { return GetComponent<InputField>(); }
        }

        private void Awake()
        {
            field.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(string text)
        {
            if (isActiveAndEnabled)
                Notify(NotificationName + "@change", text);
        }
    }
}
