// Own MVC framework: a view on a scene object that sends its notifications to the controller of the scene root above it.
using System;
using System.Collections.Generic;
using System.IO;
using CodeLib;
using UnityEngine;

namespace Frameworks.MVC
{
    public class MVCView : MonoBehaviour
    {
        public string notification;

        private static Dictionary<string, string> _sceneNotifications;

        // The scene sets the notification name: here the scene data file beside the program; else the object's own name.
        internal string NotificationName
        {
            get
            {
                if (!string.IsNullOrEmpty(notification))
                    return notification;
                if (_sceneNotifications == null)
                {
                    _sceneNotifications = new Dictionary<string, string>();
                    string file = Path.Combine(AppContext.BaseDirectory, "ViewNotifications.txt");
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        string[] pair = line.Split(' ');
                        if (pair.Length == 2 && !line.StartsWith("#"))
                            _sceneNotifications[pair[0]] = pair[1];
                    }
                }
                string found;
                if (transform.parent && _sceneNotifications.TryGetValue(transform.parent.name + "/" + name, out found))
                    return found;
                return _sceneNotifications.TryGetValue(name, out found) ? found : name;
            }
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
