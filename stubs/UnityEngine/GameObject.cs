// Stand-in for UnityEngine (GameObject): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's components, with the Transform first, plus its own active flag, and sends
    /// Awake, OnEnable and OnDisable to its behaviours when its state in the hierarchy changes or a
    /// behaviour is added to a live object; lookups skip components marked destroyed.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        // The active state the messages were last sent for (Awake/OnEnable or OnDisable).
        internal bool liveActive;
        private bool activeFlag = true;

        public int layer;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            AddComponentNoMessages(typeof(Transform));
            liveActive = live;
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return activeFlag && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// The name must match exactly; unlike Unity, a name containing '/' is not treated as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            activeFlag = value;
            RefreshActive();
        }

        internal void SetActiveFlag(bool value)
        {
            activeFlag = value;
        }

        // Sends Awake/OnEnable or OnDisable down the hierarchy where the active state changed.
        internal void RefreshActive()
        {
            if (destroyed)
            {
                return;
            }
            bool now = activeInHierarchy;
            if (now != liveActive)
            {
                liveActive = now;
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (now)
                        {
                            mb.SendAwake();
                            if (mb.enabledSelf && liveActive)
                            {
                                mb.SendEnable();
                            }
                        }
                        else
                        {
                            mb.SendDisable();
                            Engine.StopCoroutines(mb, null);
                        }
                    }
                    else if (c is ParticleSystem ps)
                    {
                        ps.Observe();
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.RefreshActive();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentNoMessages(componentType);
            if (c is MonoBehaviour mb && liveActive)
            {
                mb.SendAwake();
                if (mb.enabledSelf && liveActive && !mb.destroyed)
                {
                    mb.SendEnable();
                }
            }
            return c;
        }

        // Adds the component (and the ones it requires) without sending messages.
        // A RectTransform takes the place of the plain Transform, as in the engine.
        internal Component AddComponentNoMessages(Type type)
        {
            // Only the first type named by each RequireComponent is added here, while Unity also
            // adds the second and third.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && req.m_Type0 != type && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (type == typeof(RectTransform) && components.Count > 0 && !(components[0] is RectTransform))
            {
                ((RectTransform)c).TakePlaceOf(transform);
                components[0] = c;
            }
            else
            {
                components.Add(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // Searches this object and then its children, depth first; inactive objects are skipped.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        // Calls the method of that name (private ones too) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Engine.SendMessage(mb, methodName, value);
                }
            }
        }
    }
}
