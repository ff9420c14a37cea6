// Stand-in for the kleberswf library's com.kleberswf.lib.core.Singleton<T>.
using UnityEngine;

namespace com.kleberswf.lib.core
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance != null) return instance;
                instance = Object.FindObjectOfType<T>();
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
