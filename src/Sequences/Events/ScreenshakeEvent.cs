/*
 * Sequence event asset that shakes the first CameraController found in the scene. It passes delay
 * to AdvanceSequence independently of duration, so a delay shorter than the shake lets the
 * sequence continue during it.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Screenshake", menuName = "Cosplay Cafe/Sequence Events/Screenshake", order = 471)]
    public class ScreenshakeEvent : SequenceEvent
    {
        [Header("Screenshaking Properties")]
        public float duration;
        public float magnitude;

        [Header("Advance Delay")]
        public float delay;

        public override void ExecuteEvent(SequenceManager manager)
        {
            GameObject.FindObjectOfType<CameraController>().ShakeCamera(duration, magnitude);

            manager.AdvanceSequence(delay);
        }
    }
}
