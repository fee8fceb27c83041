// Stand-in for UnityEngine (Component, Behaviour, MonoBehaviour, Transform, RectTransform): not the package itself; only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>
        /// Unlike Unity, where reading this from a destroyed component throws
        /// MissingReferenceException, this stub keeps returning the object the component was
        /// attached to, because destruction only marks it and removes it from the component list.
        /// </summary>
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        // Switching a MonoBehaviour on or off sends OnEnable/OnDisable while its object is active.
        // Coroutines keep running (the engine stops them only on deactivation or destruction).
        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                {
                    return;
                }
                enabledSelf = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.liveActive && mb.awoken && !destroyed)
                {
                    if (value)
                    {
                        mb.SendEnable();
                    }
                    else
                    {
                        mb.SendDisable();
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        internal void SendAwake()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.SendMessage(this, "Awake", null);
            }
        }

        internal void SendEnable()
        {
            if (!enableSent)
            {
                enableSent = true;
                Engine.SendMessage(this, "OnEnable", null);
            }
        }

        internal void SendDisable()
        {
            if (enableSent)
            {
                enableSent = false;
                Engine.SendMessage(this, "OnDisable", null);
            }
        }

        // Runs the routine up to its first yield at once; the rest runs as frames pass.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        // Starts a parameterless IEnumerator method (private ones too) by name.
        public Coroutine StartCoroutine(string methodName)
        {
            object routine = Engine.InvokeMethod(this, methodName);
            if (!(routine is IEnumerator e))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no IEnumerator method of that name on " + GetType().Name);
                return null;
            }
            return Engine.StartCoroutine(this, e, methodName);
        }

        // Stops only the coroutine started with this very enumerator instance.
        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }

    // World values follow the parent chain: position = parent.position + parent.rotation * (parent scale * localPosition).
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        // A zero quaternion (no rotation at all) is stored as the identity.
        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = Normalize(value); }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get
            {
                Vector3 p = localPosition;
                for (Transform t = parentTransform; t != null; t = t.parentTransform)
                {
                    p = t.localRot * Vector3.Scale(t.localScale, p) + t.localPosition;
                }
                return p;
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.LossyScale();
                localPosition = new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get
            {
                Quaternion q = localRot;
                for (Transform t = parentTransform; t != null; t = t.parentTransform)
                {
                    q = t.localRot * q;
                }
                return q;
            }
            set
            {
                localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * Normalize(value);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        internal Vector3 LossyScale()
        {
            Vector3 s = localScale;
            for (Transform t = parentTransform; t != null; t = t.parentTransform)
            {
                s = Vector3.Scale(s, t.localScale);
            }
            return s;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent != parentTransform)
            {
                Attach(parent, worldPositionStays);
                gameObject.RefreshActive();
            }
        }

        // Re-parents without sending messages (Instantiate sends them once the clone is complete).
        internal void Attach(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = LossyScale();
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parent == null ? Vector3.one : parent.LossyScale();
                localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? rotation * translation : translation);
        }

        // Turns `angle` degrees about `axis` in local space.
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRot * Quaternion.AngleAxis(angle, axis);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    // anchoredPosition is the local position in the plane (anchors and pivot at the parent's centre).
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The rectangle around the centre pivot, in local space.
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }

        internal void TakePlaceOf(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = this;
                children.Add(child);
            }
            old.destroyed = true;
        }
    }

    // Required components are added first by AddComponent.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Unlike Unity's RequireComponent, which also has two- and three-type constructors filling
        /// m_Type1 and m_Type2, this stub takes one type per attribute, so several required types
        /// need repeated attributes.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
