// Stand-in for UnityEngine.GameObject: components, activity, hierarchy look-ups, SendMessage, and the
// lifecycle calls (Awake, OnEnable, OnDisable) that activation brings.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal SceneManagement.Scene scene;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where only UI objects have one
            // and others get a plain Transform.
            var rect = new RectTransform { gameObject = this, name = name };
            components.Add(rect);
            if (!detached)
            {
                SceneManagement.SceneManager.AddRoot(this, SceneManagement.SceneManager.ActiveOrLoading());
            }
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy => !IsNull(this) && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => scene != null && scene.isLoaded;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            SceneData.ApplyDefaults(c);
            components.Add(c);
            if (!Engine.building && InScene && activeInHierarchy) Lifecycle.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !IsNull(c)) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), this);

        static Component GetComponentInChildren(Type type, GameObject go)
        {
            Component own = go.GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in go.transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                Component found = GetComponentInChildren(type, child.gameObject);
                if (found != null) return found;
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            bool isActive = activeInHierarchy;
            if (Engine.building || !InScene || wasActive == isActive) return;
            if (isActive) Wake();
            else Lifecycle.Deactivate(this);
        }

        /// <summary>Awake and OnEnable for every active object of this tree, parents first.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy || !InScene) return;
            foreach (Component c in components.ToArray()) Lifecycle.Awaken(c);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = Lifecycle.FindMethod(c.GetType(), methodName, value == null ? 0 : 1);
                // A name that no component has is skipped silently, unlike Unity, whose
                // SendMessage by default logs an error when nothing receives it.
                if (m == null) continue;
                Lifecycle.Call(c, m, value == null ? null : new[] { value });
            }
        }
    }
}
