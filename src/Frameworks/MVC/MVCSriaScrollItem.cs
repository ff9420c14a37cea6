// Own MVC framework: one cell of an MVCSriaScroll list, with the parts its controller keeps by key.
using System.Collections.Generic;
using UnityEngine;

namespace Frameworks.MVC
{
    public class MVCSriaScrollItem
    {
        private readonly Dictionary<string, object> _components = new Dictionary<string, object>();

        private readonly MVCSriaScroll _scroll;

        public Transform root { get; private set; }

        public int ItemIndex { get; internal set; }

        public MVCSriaScrollItem(MVCSriaScroll scroll, Transform root)
        {
            _scroll = scroll;
            this.root = root;
        }

        public void AddComponent(string key, object component)
        {
            _components[key] = component;
        }

        public T GetComponent<T>(string key)
        {
            object component;
            return _components.TryGetValue(key, out component) && component is T ? (T)component : default(T);
        }

        public void OnSelected()
        {
            _scroll.Notify(_scroll.NotificationName + "@select", this, ItemIndex);
        }
    }
}
