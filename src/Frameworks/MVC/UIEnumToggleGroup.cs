// Own MVC framework: a group of toggles (one per choice) that notifies "<notification>@change" with the chosen toggle's name.
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.MVC
{
    public class UIEnumToggleGroup : MVCView
    {
        public ToggleGroup toogleGroup;
        public Toggle[] toggles;

        private void Awake()
        {
            toogleGroup = GetComponent<ToggleGroup>();
            toggles = GetComponentsInChildren<Toggle>(true);
            foreach (Toggle toggle in toggles)
            {
                Toggle choice = toggle;
                choice.group = toogleGroup;
                choice.onValueChanged.AddListener(isOn =>
                {
                    if (isOn && isActiveAndEnabled)
                        Notify(NotificationName + "@change", choice.name);
                });
            }
        }
    }
}
