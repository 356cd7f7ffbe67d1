using UnityEngine;

namespace MideLix.CosplayCafe.Singletons
{
    /// <summary>
    /// Base of the game's singletons: Instance is the active one, found again when unset or destroyed.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // Unity's == also treats a destroyed object as null, so a destroyed instance is
                // looked up again. The lookup itself can return null when none exists.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }
    }
}
