/*
 * Gives a UI element hover and click feedback. Entering sets the global cursor to its hovering
 * state and plays the optional hover sound, and leaving clears that state. A click plays the
 * optional click sound for any button except the right one. Both sounds are FMOD one-shots at the
 * world origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Helpers
{
    public class HoverClickSounds : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Header("Hover Sound")]
        [EventRef]
        public string hoverSoundEvent;

        [Header("Click Sound")]
        [EventRef]
        public string clickSoundEvent;

        public void OnPointerEnter(PointerEventData eventData)
        {
            GlobalManager.Instance.Cursor.IsHoveringObject(true);

            // An empty event path means no hover sound, but the cursor state above is still
            // updated.
            if (hoverSoundEvent != string.Empty)
            {
                RuntimeManager.PlayOneShot(hoverSoundEvent, Vector3.zero);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GlobalManager.Instance.Cursor.IsHoveringObject(false);
        }

        /// <summary>
        /// The class does not implement IPointerDownHandler, so the event system does not route
        /// presses to this method.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            //Right click opens the tooltip, so the click sound is only played for the other buttons
            if(clickSoundEvent != string.Empty && eventData.button != PointerEventData.InputButton.Right)
            {
                RuntimeManager.PlayOneShot(clickSoundEvent, Vector3.zero);
            }          
        }
    }
}
