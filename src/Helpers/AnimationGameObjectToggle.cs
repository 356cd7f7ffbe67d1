/*
 * Turns a serialized GameObject on or off, with public methods that animation events can call.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Helpers
{
    public class AnimationGameObjectToggle : MonoBehaviour
    {
        [SerializeField]
        private GameObject gameObject;

        public void SetGameObjectActive()
        {
            gameObject.SetActive(true);
        }

        public void SetGameObjectUnActive()
        {
            gameObject.SetActive(false);
        }
    }
}
