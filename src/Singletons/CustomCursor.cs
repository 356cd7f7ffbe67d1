/*
 * Moves a cursor image to the mouse's pixel position every frame and swaps its sprite while
 * hovering. It also fills a timer image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MideLix.CosplayCafe.Singletons
{
    public class CustomCursor : MonoBehaviour
    {
        [Header("Images")]
        [SerializeField] private Image cursorImage;
        [SerializeField] private Image timerImage;

        [Header("Sprites")]
        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite hoverSprite;

        /// <summary>
        /// Updated every frame from Input.mousePosition, so it always holds this frame's pixel
        /// position.
        /// </summary>
        public Vector2 cursorPixelPosition;

        private void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            cursorPixelPosition = new Vector2(mousePosition.x, mousePosition.y);
            cursorImage.transform.position = cursorPixelPosition;
        }

        /// <summary>Fills the hold-to-fast-forward timer.</summary>
        public void ChangeTimer(float current, float max)
        {
            // A max of zero or less empties the timer rather than dividing by it. Example: 1.5 of
            // 3 fills half.
            timerImage.fillAmount = max > 0 ? current / max : 0;
        }

        public void IsHoveringObject(bool hovering)
        {
            cursorImage.sprite = hovering ? hoverSprite : normalSprite;
        }
    }
}
