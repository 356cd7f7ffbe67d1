// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component model, enabled, and the
// coroutines that a behaviour owns.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }

        public Transform transform => gameObjectField.transform;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObjectField.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (awoken && !Engine.building && gameObject.activeInHierarchy)
                {
                    if (value) Lifecycle.Enable(this);
                    else Lifecycle.Disable(this);
                }
            }
        }

        internal bool awoken;
        internal bool started;
        internal bool isEnabledState;

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This starts even on an inactive object; Unity logs an error there and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.finished = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (ReferenceEquals(c.owner, this)) c.finished = true;
            }
        }
    }
}
