// Own framework core: the MonoBehaviour that Unity calls first; it holds a UnityTransform and passes Unity's calls to it and its children.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CodeLib
{
    public class UnityTransformBehaviour : MonoBehaviour
    {
        private static readonly List<UnityTransformBehaviour> _holders = new List<UnityTransformBehaviour>();
        private static UnityTransform _pending;
        private bool _bound;

        public UnityTransform Target { get; private set; }

        // Lets a scene's root class be a plain UnityTransform: the scene loader wraps it in this holder.
        public static void Install()
        {
            SceneManager.RootFactory = (go, root) => root is UnityTransform target ? Attach(go, target) : null;
        }

        public static UnityTransformBehaviour Attach(GameObject go, UnityTransform target)
        {
            _pending = target;
            UnityTransformBehaviour holder = go.AddComponent<UnityTransformBehaviour>();
            _pending = null;
            holder.Target = target;
            return holder;
        }

        // The controller that gets the notifications of a view: the target of the nearest holder above it.
        public static IBaseController FindController(Transform from)
        {
            for (Transform t = from; t; t = t.parent)
                foreach (UnityTransformBehaviour holder in _holders)
                    if (holder && holder.transform == t && holder.Target is IBaseController controller)
                        return controller;
            return null;
        }

        private void Awake()
        {
            if (Target == null)
                Target = _pending;
            if (Target == null || _bound)
                return;
            _bound = true;
            _holders.Add(this);
            Target.Holder = this;
            if (Target.transform == null)
                Target.InitTrans(transform);
            Target.CallAwake();
        }

        private void OnEnable()
        {
            if (_bound)
                Target.Call(c => c.OnEnable());
        }

        private void Start()
        {
            if (_bound)
                Target.CallStart();
        }

        private void Update()
        {
            if (_bound)
                Target.CallUpdate();
        }

        private void OnGUI()
        {
            if (_bound)
                Target.Call(c => c.OnGUI());
        }

        private void OnDisable()
        {
            if (_bound)
                Target.Call(c => c.OnDisable());
        }

        private void OnDestroy()
        {
            _holders.Remove(this);
            if (_bound)
                Target.Call(c => c.OnDestroy());
        }
    }
}
