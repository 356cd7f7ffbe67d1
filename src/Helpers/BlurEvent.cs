/*
 * Animates a _Radius float on an Image's material, from 0 to 10 to fade a blur in and from 10 to 0
 * to fade it out, over time seconds. Each fade runs as a coroutine started by the public Fade
 * methods. Both fades share one material copy that is made the first time either fade runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MideLix.CosplayCafe.Helpers
{
    public class BlurEvent : MonoBehaviour
    {
        [SerializeField]
        private float time = 0.75f;

        private Material blurShader;

        void OnEnable()
        {
           
        }

        public void FadeInBlurShader()
        {
            StartCoroutine(IEFadeInBlurShader());
        }

        public IEnumerator IEFadeInBlurShader()
        {
            // The Image's material is copied and reassigned once, so changing _Radius affects only
            // this Image and not the shared material asset.
            if (blurShader == null)
            {
                blurShader = Object.Instantiate(GetComponent<Image>().material);
                GetComponent<Image>().material = blurShader;
            }

            float currentTime = 0.0f;

            do
            {
                // Progress as a fraction of the duration; Lerp clamps it to 0 to 1. Example: with
                // time 0.75 and 0.375 seconds elapsed, the step is 0.5 and the radius is 5.
                float currentStep = currentTime / time;
                float value = Mathf.Lerp(0.0f, 10f, currentStep);
                blurShader.SetFloat("_Radius", value);
                // Unscaled delta time keeps the fade running when Time.timeScale is 0. The
                // do-while sets the radius at least once, even if time is zero.
                currentTime += Time.unscaledDeltaTime;
                yield return null;
            }
            while (currentTime < time);
        }


        public void FadeOutBlurShader()
        {
            StartCoroutine(IEFadeOutBlurShader());
        }

        public IEnumerator IEFadeOutBlurShader()
        {
            if (blurShader == null)
            {
                blurShader = Object.Instantiate(GetComponent<Image>().material);
                GetComponent<Image>().material = blurShader;
            }

            float currentTime = 0.0f;

            do
            {
                float currentStep = currentTime / time;
                // Same timing as the fade-in, with the radius moving from 10 down to 0.
                float value = Mathf.Lerp(10.0f, 0.0f, currentStep);
                blurShader.SetFloat("_Radius", value);
                currentTime += Time.unscaledDeltaTime;
                yield return null;
            }
            while (currentTime < time);
        }
    }
}
