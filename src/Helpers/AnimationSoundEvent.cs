/*
 * Plays a configured FMOD event as a one-shot at the world origin when called, for example from an
 * animation event.
 */
using UnityEngine;
using FMODUnity;

namespace MideLix.CosplayCafe.Helpers
{
    public class AnimationSoundEvent : MonoBehaviour
    {
        [EventRef]
        [SerializeField]
        private string soundEvent;

        public void PlayAnimationSound()
        {
            // An empty event path skips playback.
            if (soundEvent != string.Empty)
            {
                RuntimeManager.PlayOneShot(soundEvent, Vector3.zero);
            }
        }
    }
}
