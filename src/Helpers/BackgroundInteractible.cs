/*
 * Makes a background object react to the pointer, flagging the cursor as hovering on enter and
 * clearing it on exit. A click fires the Animator trigger named Click. RequireComponent ensures
 * the Animator that the click handler fetches is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Helpers
{
    [RequireComponent(typeof(Animator))]
    public class BackgroundInteractible : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            GlobalManager.Instance.Cursor.IsHoveringObject(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GlobalManager.Instance.Cursor.IsHoveringObject(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The Animator is looked up on every click instead of being cached.
            GetComponent<Animator>().SetTrigger("Click");
        }
    }
}
