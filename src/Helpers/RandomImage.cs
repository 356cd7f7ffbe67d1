/*
 * On each enable, shows one sprite picked at random from a serialized array on this object's
 * Image, or hides the Image if the pick is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MideLix.CosplayCafe.Helpers
{
    public class RandomImage : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] sprites;
        private void OnEnable()
        {
            Image image = GetComponent<Image>();

            // The integer Random.Range excludes its maximum, so the index runs from 0 to Length -
            // 1. With three entries, one of them null, the Image is hidden one enable in three.
            int index = Random.Range(0, sprites.Length);

            if (sprites[index] != null)
            {
                image.enabled = true;
                image.sprite = sprites[index];
                // Resizes the Image to the sprite's own pixel size, since the sprites may differ
                // in size.
                image.SetNativeSize();
            }
            else
            {
                image.enabled = false;
            }
        }
    }
}
