// Part of the engine stand-in (stands in for the game engine's objects and components): plain, headless; written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null, as in the engine.</summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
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
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object CloneAsset()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>Destroyed at the end of the frame (or once t seconds of game time passed).</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if ((object)obj != null)
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyObject(Object obj, float t = 0)
        {
            Destroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, true, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private bool active = true;
        private readonly RectTransform rectTransform;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object built here gets a RectTransform, so a lookup for RectTransform finds
            // one on any object. In Unity, a new GameObject carries a plain Transform.
            rectTransform = (RectTransform)AddInternal(typeof(RectTransform));
            EngineLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>Active itself and all its parents; a registered prefab (and its subtree) is never active in the scene.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed)
                {
                    return false;
                }
                Transform parent = rectTransform.parentTransform;
                return (object)parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            EngineLoop.RefreshTree(this);
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        internal Component AddInternal(Type type)
        {
            Component.constructing = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                components.Add(c);
                return c;
            }
            finally
            {
                Component.constructing = null;
            }
        }

        /// <summary>A component added to an object that is active in the scene wakes at once (Awake, then OnEnable).</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return rectTransform;
            }
            Component c = AddInternal(type);
            if (activeInHierarchy)
            {
                EngineLoop.Refresh(c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>A missing built-in engine component (Image, Text, Animator, ...) is added when asked for, as the scene would have carried it.</summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // Unity returns null for a component the object lacks. Here, asking for any concrete
            // component type from this assembly adds one instead, and if the object is active in
            // the hierarchy its Awake and OnEnable run at once.
            if (type.Assembly == typeof(GameObject).Assembly && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    return t;
                }
            }
            foreach (Transform child in rectTransform.children)
            {
                T t = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null)
                {
                    return t;
                }
            }
            return default(T);
        }
    }

    public abstract class Component : Object
    {
        [ThreadStatic]
        internal static GameObject constructing;
        private readonly GameObject owner;
        internal bool awake, live, started;

        protected Component()
        {
            owner = constructing;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        internal virtual bool IsOn
        {
            get { return true; }
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }
    }

    public abstract class Behaviour : Component
    {
        private bool on = true;

        /// <summary>A change on an active object calls OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                EngineLoop.Refresh(this);
            }
        }

        internal override bool IsOn
        {
            get { return on; }
        }

        internal void SetEnabledRaw(bool value)
        {
            on = value;
        }
    }

    /// <summary>Scripts: message methods (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy) are found by name; coroutines.</summary>
    public abstract class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; an inactive object cannot start one (logged, null).</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            routines.Add(co);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Finish();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in routines.ToArray())
            {
                co.Finish();
            }
        }
    }
}
