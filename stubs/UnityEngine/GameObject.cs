// Stands in for UnityEngine.GameObject: components, activation, SendMessage and Find by path.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab, persistent;
        Transform ownTransform;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownTransform = (Transform)Add(typeof(Transform));
            Engine.roots.Add(this);
            foreach (Type t in components)
                Add(t);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = ownTransform.parent;
                return active && (p is null ? !prefab : p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            // Only the flag changes, with Awake on first activation. Unity also calls OnEnable or
            // OnDisable on the object's enabled scripts.
            active = value;
            if (!was && activeInHierarchy)
                Engine.Awaken(this);
            else if (was)
                Engine.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T));
        }

        internal Component Add(Type type)
        {
            if (type == typeof(RectTransform) && ownTransform != null)
                return ownTransform as RectTransform ?? SwapTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour)
            {
                Engine.behaviours.Add((MonoBehaviour)c);
                Engine.Awaken(this);
            }
            return c;
        }

        // Unity gives UI objects a RectTransform in place of their Transform.
        RectTransform SwapTransform()
        {
            Transform old = ownTransform;
            RectTransform t = new RectTransform();
            t.owner = this;
            t.localPosition = old.localPosition;
            t.localScale = old.localScale;
            t.localEulerAngles = old.localEulerAngles;
            t.parentT = old.parentT;
            if (!(old.parentT is null))
                old.parentT.children[old.parentT.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (Transform child in t.children)
                child.parentT = t;
            components[0] = ownTransform = t;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                    return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls every method of that name, public or private, with no or one parameter, on the
        // scripts of this object; inactive objects get no messages.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MethodInfo m = c is MonoBehaviour ? Engine.FindMethod(c.GetType(), methodName, value == null ? 0 : 1) : null;
                    if (m == null || c.destroyed)
                        continue;
                    received = true;
                    Engine.Call((MonoBehaviour)c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // A name with '/' is a path; a leading '/' starts it at a root. Active objects only.
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.ActiveObjects())
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && !(t is null) && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!fromRoot || t is null))
                    return go;
            }
            return null;
        }
    }
}
