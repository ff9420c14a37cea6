// Own MVC framework: a toggle that notifies "<notification>@change" with its new state to its controller.
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.MVC.UI
{
    public class ToggleView : MVCView
    {
        private Toggle toggle
        {
            get { return GetComponent<Toggle>(); }
        }

        public bool IsOn
        {
            get { return toggle.isOn; }
            set { toggle.isOn = value; }
        }

        private void Awake()
        {
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            if (isActiveAndEnabled)
                Notify(NotificationName + "@change", isOn);
        }
    }
}
