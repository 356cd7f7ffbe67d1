/*
 * Sequence event asset that runs a fade as a coroutine on the manager and then advances the
 * sequence after afterFadeDelay. The coroutine needs the manager because StartCoroutine belongs to
 * MonoBehaviour, not to this asset.
 */
using System.Collections;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Sequence Fade", menuName = "Cosplay Cafe/Sequence Events/Fade", order = 481)]
    public class FadeEvent : SequenceEvent
    {
        [Header("Fade Defenitions")]
        public FadeType fadeType;
        public float fadeDuration;
        public float afterFadeDelay;

        public override void ExecuteEvent(SequenceManager manager)
        {
            manager.StartCoroutine(FadeProcess(manager));
        }

        public IEnumerator FadeProcess(SequenceManager manager)
        {
            switch (fadeType)
            {
                case FadeType.FadeOutAndIn:
                    GlobalManager.Instance.ProcessFade(false, 5);
                    // Only FadeOutAndIn waits fadeDuration. With fadeDuration 1 and afterFadeDelay
                    // 0.5, the fade-in starts after 1 second and the advance is then requested
                    // with a 0.5 delay.
                    yield return new WaitForSeconds(fadeDuration);
                    GlobalManager.Instance.ProcessFade(true, 5);
                    break;
                case FadeType.FadeOut:
                    GlobalManager.Instance.ProcessFade(false, 5);
                    break;
                case FadeType.FadeIn:
                    GlobalManager.Instance.ProcessFade(true, 5);
                    break;
            }
            manager.AdvanceSequence(afterFadeDelay);
        }
    }
}
