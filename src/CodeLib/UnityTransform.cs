// Own framework core: a plain class bound to a Transform that gets Unity's calls from UnityTransformBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Valvanix.View;

namespace CodeLib
{
    public class UnityTransform
    {
        private MonoBehaviour _monoBehaviour;
        private readonly List<UnityTransform> _children = new List<UnityTransform>();
        private bool _awoken, _started;
        private Action _update;
        private bool _updateBound;

        internal UnityTransformBehaviour Holder;

        private UnityTransform Parent { get; set; }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return transform ? transform.gameObject : null; }
        }

        public MonoBehaviour MonoBehaviour
        {
            get
            {
                if (_monoBehaviour)
                    return _monoBehaviour;
                return Parent != null ? Parent.MonoBehaviour : Holder;
            }
            set { _monoBehaviour = value; }
        }

        public UnityTransform()
        {
        }

        // The transform is bound first: a subclass's InitTrans may use it without calling the base.
        public UnityTransform(Transform _transform)
        {
            transform = _transform;
            InitTrans(_transform);
        }

        public virtual void InitTrans(Transform _transform)
        {
            transform = _transform;
        }

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnGUI()
        {
        }

        public virtual void Log(string log)
        {
            DW.Log("[" + GetType().Name + "] " + log);
        }

        public void AddChild(UnityTransform child)
        {
            if (child == null || child.Parent == this)
                return;
            child.Parent = this;
            _children.Add(child);
            if (_awoken)
            {
                child.CallAwake();
                child.Call(c => c.OnEnable());
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            MonoBehaviour runner = MonoBehaviour;
            if (!runner)
                runner = MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
            return runner.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (MonoBehaviour && routine != null)
                MonoBehaviour.StopCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (MonoBehaviour && routine != null)
                MonoBehaviour.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            if (MonoBehaviour)
                MonoBehaviour.StopAllCoroutines();
        }

        // Passes one of Unity's calls to this object, then to its children; an exception is logged as Unity does.
        internal void Call(Action<UnityTransform> call)
        {
            try
            {
                call(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (UnityTransform child in _children.ToArray())
                child.Call(call);
        }

        internal void CallAwake()
        {
            Call(c =>
            {
                if (c._awoken)
                    return;
                c._awoken = true;
                c.Awake();
            });
        }

        internal void CallStart()
        {
            Call(c =>
            {
                if (c._started)
                    return;
                c._started = true;
                c.Start();
            });
        }

        // Like Unity, an Update method of any visibility declared by the subclass is called every frame.
        internal void CallUpdate()
        {
            CallStart();
            Call(c =>
            {
                if (!c._updateBound)
                {
                    c._updateBound = true;
                    MethodInfo method = null;
                    for (Type t = c.GetType(); method == null && t != typeof(UnityTransform); t = t.BaseType)
                        method = t.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null && method.ReturnType == typeof(void))
                        c._update = (Action)Delegate.CreateDelegate(typeof(Action), c, method);
                }
                if (c._update != null)
                    c._update();
            });
        }
    }
}
