/*
 * A breakdown row holds the text fields for one group's figures, for the last day and for today,
 * side by side. It also plays the row's fade animations; it fills none of the texts itself.
 */
using UnityEngine;
using TMPro;
using MideLix.Localization;

namespace MideLix.CosplayCafe.Management
{
    /// <summary>
    /// A row of the sales breakdown: a group's sales of the last day and of today
    /// </summary>
    public class BreakdownRow : MonoBehaviour
    {
        [Header("Group")]
        public LocalizedText cosplayGroup;

        [Header("Last Day")]
        public TextMeshProUGUI customersLast;
        public TextMeshProUGUI coffeeSalesLast;
        public TextMeshProUGUI snackSalesLast;
        public TextMeshProUGUI tipsLast;
        public TextMeshProUGUI totalProfitLast;

        [Header("Today")]
        public TextMeshProUGUI customersToday;
        public TextMeshProUGUI coffeeSalesToday;
        public TextMeshProUGUI snackSalesToday;
        public TextMeshProUGUI tipsToday;
        public TextMeshProUGUI totalProfitToday;

        public void PlayRowFadeIn()
        {
            // Both fades set a trigger on the Animator on this same GameObject, so the row needs
            // one there.
            GetComponent<Animator>().SetTrigger("Fade In");
        }

        public void PlayRowFadeOut()
        {
            GetComponent<Animator>().SetTrigger("Fade Out");
        }
    }
}
