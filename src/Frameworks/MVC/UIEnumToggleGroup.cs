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
            string[] names = SceneData(name + "/toggles"); // the toggles, where the scene data names them
            toggles = names != null ? System.Array.ConvertAll(names, n => transform.Find(n).GetComponent<Toggle>()) : GetComponentsInChildren<Toggle>(true);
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
