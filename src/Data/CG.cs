/*
 * Data asset for one unlockable CG: a text key, the image shown for it, and the button set tied to
 * it.
 */
using UnityEngine;
using MideLix.CosplayCafe.Menus;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New CG", menuName = "Cosplay Cafe/CG", order = 500)]
    public class CG : ScriptableObject
    {
        [Header("CG")]
        public string CGKey;
        [AssetIcon]
        public Sprite CGImage;

        [Header("Button Set")]
        public ButtonSet cgButtonSet;
    }
}
