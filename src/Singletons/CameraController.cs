/*
 * Shakes the camera by moving its local position each frame to a random offset around a rest
 * position, then restores that position. Nothing happens when the settings turn screen shaking
 * off.
 */
using System.Collections;
using UnityEngine;

namespace MideLix.CosplayCafe.Singletons
{
    public class CameraController : MonoBehaviour
    {
        private Vector3 restPosition;
        private bool shaking;

        public void ShakeCamera(float duration, float magnitude)
        {
            if (!GlobalManager.Instance.Settings.screenshakingAllowed)
            {
                return;
            }

            // A shake started during another keeps the first rest position instead of capturing an
            // already offset one.
            if (!shaking)
            {
                restPosition = transform.localPosition;
            }

            // Only one shake runs at a time; the new duration and magnitude replace the old.
            StopAllCoroutines();
            StartCoroutine(Shake(duration, magnitude));
        }

        private IEnumerator Shake(float duration, float magnitude)
        {
            shaking = true;

            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                // x and y move by at most magnitude in each direction, and z stays unchanged.
                transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f) * magnitude, Random.Range(-1f, 1f) * magnitude, 0f);
                yield return null;
            }

            transform.localPosition = restPosition;
            shaking = false;
        }

        /// <summary>
        /// Deactivating the object stops the coroutine before its last step, so the rest position
        /// is restored here instead.
        /// </summary>
        private void OnDisable()
        {
            if (shaking)
            {
                transform.localPosition = restPosition;
                shaking = false;
            }
        }
    }
}
