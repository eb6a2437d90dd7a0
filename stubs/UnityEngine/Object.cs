// Stands in for UnityEngine.Object: names, Destroy, DontDestroyOnLoad, Instantiate, FindObjectOfType
// and Unity's null check, where a destroyed object equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static void Destroy(Object obj)
        {
            Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Engine.RootOf(go).persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is T && !c.destroyed)
                        return (T)(Object)c;
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Copy(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored here, while Unity gives the copy that rotation.
            return Copy(original, position);
        }

        // Copies the tree, then its fields the way Unity serializes them: public fields of scripts,
        // all fields of engine components; references into the tree point at the copies.
        static T Copy<T>(T original, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Engine.hold++;
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            if (position.HasValue)
                copy.transform.position = position.Value;
            Engine.hold--;
            Engine.Awaken(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.active = source.active;
            if (source.transform is RectTransform)
                go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            map[source] = go;
            map[source.transform] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
                map[source.components[i]] = go.Add(source.components[i].GetType());
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked SerializeField are skipped here, and Unity copies
                    // them.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || t.Assembly == typeof(Object).Assembly))
                        continue;
                    Type ft = f.FieldType;
                    object value = f.GetValue(source);
                    // An AnimationCurve is shared by reference with the original, where Unity
                    // gives the copy its own curve. A field of any other class type that is not an
                    // Object, array or List keeps the new instance's own value, while Unity copies
                    // serializable classes.
                    if (value == null || ft.IsValueType || ft == typeof(string) || ft == typeof(AnimationCurve))
                        f.SetValue(target, value);
                    else if (typeof(Object).IsAssignableFrom(ft))
                        f.SetValue(target, MapRef(value, map));
                    else if (ft.IsArray)
                    {
                        Array from = (Array)value;
                        Array to = Array.CreateInstance(ft.GetElementType(), from.Length);
                        for (int i = 0; i < from.Length; i++)
                            to.SetValue(MapRef(from.GetValue(i), map), i);
                        f.SetValue(target, to);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList to = (IList)Activator.CreateInstance(ft);
                        foreach (object item in (IList)value)
                            to.Add(MapRef(item, map));
                        f.SetValue(target, to);
                    }
                }
            }
        }

        static object MapRef(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped))
                return mapped;
            return value;
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
