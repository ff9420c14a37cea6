// Own MVC framework: a view on a scene object that sends its notifications to the controller of the scene root above it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeLib;
using UnityEngine;

namespace Frameworks.MVC
{
    public class MVCView : MonoBehaviour
    {
        private string _notification;

        private static Dictionary<string, string[]> _sceneData;

        // The scene sets the notification name: here the scene data file beside the program (object name, or parent/object name).
        public string notification
        {
            get { return string.IsNullOrEmpty(_notification) ? SceneNotification() : _notification; }
            set { _notification = value; }
        }

        // else the object's own name
        internal string NotificationName
        {
            get { return string.IsNullOrEmpty(notification) ? name : notification; }
        }

        private string SceneNotification()
        {
            string[] found = (transform.parent ? SceneData(transform.parent.name + "/" + name) : null) ?? SceneData(name);
            return found != null && found.Length == 1 ? found[0] : null;
        }

        // Scene data lines: "object notification", or "key item item ..." for the items of a container's list.
        internal static string[] SceneData(string key)
        {
            if (_sceneData == null)
            {
                _sceneData = new Dictionary<string, string[]>();
                string file = Path.Combine(AppContext.BaseDirectory, "ViewNotifications.txt");
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    string[] words = line.Split(' ');
                    if (words.Length >= 2 && !line.StartsWith("#"))
                        _sceneData[words[0]] = words.Skip(1).ToArray();
                }
            }
            string[] found;
            return _sceneData.TryGetValue(key, out found) ? found : null;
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
