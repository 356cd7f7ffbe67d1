// Stand-in for UnityEngine.Events: UnityEvent and UnityAction. Listeners added by the start stand in for a
// scene's persistent listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>
        /// This also clears the listeners that the start added, which stand in for persistent ones;
        /// Unity's RemoveAllListeners keeps persistent listeners.
        /// </summary>
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) Invoke(() => call());
        }

        internal static void Invoke(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) UnityEvent.Invoke(() => call(arg0));
        }
    }
}
