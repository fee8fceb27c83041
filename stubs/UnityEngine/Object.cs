// Stand-in for UnityEngine (Object: null semantics, Destroy, Instantiate, Find): not the package itself; only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects Unity's null rules, where a destroyed object equals null and converts
    /// to false, and copies objects for Instantiate: a GameObject hierarchy is rebuilt without
    /// messages, component fields are copied with references into the original re-pointed to the
    /// copy, and Awake and OnEnable are sent once the clone is placed.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        // A Component's name is its GameObject's name.
        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.gameObject, null))
                {
                    c.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object compares equal to null and converts to false.
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Takes effect at the end of the frame, or `t` seconds of scaled time later.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        // Keeps the object's root GameObject (and so its whole hierarchy) across SceneManager.LoadScene.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
            {
                return;
            }
            Transform root = go.transform;
            // Unity applies DontDestroyOnLoad only to root objects and warns for others, whereas
            // this stub climbs to the root and keeps the whole hierarchy.
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Objects on inactive GameObjects are left out.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    found.Add(self);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, false, (position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, false, (position, rotation));
        }

        // Clones the GameObject (of a component) with its children and components. Fields that point
        // at objects inside the original hierarchy are re-pointed to their counterparts in the clone.
        private static T Clone<T>(T original, Transform parent, bool worldSpace, (Vector3, Quaternion)? pose) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // This copy is shallow, so list and array fields stay shared with the original and
                // the name gets no "(Clone)" suffix, whereas Unity copies serialized data and
                // appends that suffix.
                Object copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                return (T)copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }

            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
            {
                t.Attach(parent, false);
            }
            if (worldSpace && parent != null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (pose.HasValue)
            {
                t.position = pose.Value.Item1;
                t.rotation = pose.Value.Item2;
            }
            clone.RefreshActive();
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.SetActiveFlag(source.activeSelf);
            copy.layer = source.layer;
            map[source] = copy;

            Transform from = source.transform;
            if (from is RectTransform)
            {
                copy.AddComponentNoMessages(typeof(RectTransform));
                CopyFields(from, copy.transform, map);
            }
            copy.transform.localPosition = from.localPosition;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            map[from] = copy.transform;

            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = copy.AddComponentNoMessages(c.GetType());
                }
            }
            for (int i = 0; i < from.childCount; i++)
            {
                GameObject child = CloneTree(from.GetChild(i).gameObject, map);
                child.transform.Attach(copy.transform, false);
            }
            return copy;
        }

        // Copies every field declared below the engine's own base classes (and `enabled`).
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb)
            {
                ((Behaviour)to).enabledSelf = fb.enabledSelf;
            }
            for (Type type = from.GetType(); type != null && !Engine.IsCoreType(type); type = type.BaseType)
            {
                // Private fields without SerializeField are copied too, whereas Unity copies only
                // serialized fields and leaves the others as newly constructed.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    // Base of data assets (SVGImporter's SVGAsset); Instantiate copies them field by field.
    public class ScriptableObject : Object
    {
    }
}
