// Stand-in for the 2D game engine, which can't be had here: objects, components and their
// lifecycle. Only the members that src/ and host/ call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.destroyQueue.Add(obj);
        }

        /// <summary>Keeps the object's root, and so all under it, through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (GameObject)target;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)((GameObject)(Object)original).Clone(null);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal bool destroyed;
        private bool active = true;

        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        /// <summary>An object outside the scene (a prefab template) is neither found nor updated.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene) EngineLoop.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>The scene is not written, so a component it would hold is added when first asked for.</summary>
        public T GetComponent<T>() where T : Component, new()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return AddComponent<T>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) mb.Born();
        }

        /// <summary>The active object of that name, or a new empty one where the scene has none.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.objects)
            {
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            }
            return new GameObject(name);
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.active = active;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c != transform) copy.Attach(c.Copy());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component, new()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    /// <summary>Position and scale, no rotation: a world position is the parent's position plus the parent's world scale times the local position.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTR;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTR;
            set
            {
                parentTR?.children.Remove(this);
                parentTR = value;
                parentTR?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parentTR == null ? localPosition : parentTR.position + Vector3.Scale(parentTR.worldScale, localPosition);
            set => localPosition = parentTR == null ? value : Vector3.Unscale(value - parentTR.position, parentTR.worldScale);
        }

        /// <summary>Its own scale times its parents'.</summary>
        internal Vector3 worldScale => parentTR == null ? localScale : Vector3.Scale(parentTR.worldScale, localScale);

        /// <summary>The child of that name, or a new empty one where the scene has none.</summary>
        public Transform Find(string n)
        {
            foreach (Transform child in children)
            {
                if (!child.gameObject.destroyed && child.gameObject.name == n) return child;
            }
            GameObject go = new GameObject(n);
            go.transform.parent = this;
            return go.transform;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Awake when added, Start before its first Update, Update once a frame while active and enabled.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal Action start;
        internal Action update;

        internal void Born()
        {
            started = false;
            start = Method("Start");
            update = Method("Update");
            if (start != null || update != null) EngineLoop.behaviours.Add(this);
            Method("Awake")?.Invoke();
        }

        private Action Method(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return m == null || m.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }
}
