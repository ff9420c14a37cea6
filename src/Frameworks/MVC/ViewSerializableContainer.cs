// Own MVC framework: a view's items by key; holding no scene data here, it finds each key under its own transform.
using System;
using UnityEngine;

namespace Frameworks.MVC
{
    public class ViewSerializableContainer : MonoBehaviour
    {
        public T GetItemComponent<T>(string key)
        {
            Transform item = transform.Find(key);
            return item ? item.GetComponent<T>() : default(T);
        }

        public T[] GetItemsComponent<T>(string key)
        {
            string[] names = MVCView.SceneData(name + "/" + key) ?? MVCView.SceneData(key); // a list whose items the scene data names
            if (names != null)
                return Array.ConvertAll(names, GetItemComponent<T>);
            Transform list = transform.Find(key);
            T[] items = new T[list ? list.childCount : 0];
            for (int i = 0; i < items.Length; i++)
                items[i] = list.GetChild(i).GetComponent<T>();
            return items;
        }

        public T GetItem<T>(string key) where T : UnityEngine.Object
        {
            return Item<T>(transform.Find(key));
        }

        public T[] GetItems<T>(string key) where T : UnityEngine.Object
        {
            Transform list = transform.Find(key);
            T[] items = new T[list ? list.childCount : 0];
            for (int i = 0; i < items.Length; i++)
                items[i] = Item<T>(list.GetChild(i));
            return items;
        }

        // A scene object, one of its components, or the art placed there.
        private static T Item<T>(Transform item) where T : UnityEngine.Object
        {
            if (!item)
                return null;
            if (typeof(T) == typeof(GameObject))
                return item.gameObject as T;
            if (typeof(Component).IsAssignableFrom(typeof(T)))
                return item.GetComponent(typeof(T)) as T;
            return BlankScene.Asset<T>(item.name);
        }
    }
}
