/*
 * Shows a help tip while the pointer is over this object: entering passes its serialized title and
 * info keys to the management canvas's ShowHelpTip, and leaving calls HideHelpTip. Unity delivers
 * these pointer events only with an EventSystem and a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Management
{
    public class HelpOverlayZone : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Help Keys")]
        [SerializeField] private string titleKey;
        [SerializeField] private string infoKey;

        public void OnPointerEnter(PointerEventData eventData)
        {
            GameManager.Instance.ManagementPhase.ManagementCanvas.ShowHelpTip(titleKey, infoKey);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            GameManager.Instance.ManagementPhase.ManagementCanvas.HideHelpTip();
        }
    }
}
