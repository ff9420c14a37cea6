// Own MVC framework: a button that notifies "<notification>@click" to its controller.
using UnityEngine;
using UnityEngine.UI;

namespace Frameworks.MVC.UI
{
    public class ButtonView : MVCView
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
            if (isActiveAndEnabled)
                Notify(NotificationName + "@click");
        }
    }
}
