// Own MVC framework: a view on a scene object that sends its notifications to the controller of the scene root above it.
using CodeLib;
using UnityEngine;

namespace Frameworks.MVC
{
    public class MVCView : MonoBehaviour
    {
        public string notification;

        // The scene sets the notification name; a blank scene object goes by its own name.
        internal string NotificationName
        {
            get { return string.IsNullOrEmpty(notification) ? name : notification; }
        }

        public void Notify(string p_event, params object[] p_data)
        {
            IBaseController controller = UnityTransformBehaviour.FindController(transform);
            if (controller == null)
            {
                DW.Warn("[MVCView] no controller above " + name + " for " + p_event);
                return;
            }
            controller.OnNotification(p_event, this, p_data);
        }
    }
}
