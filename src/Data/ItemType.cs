/*
 * Data asset for an item category: its keys, whether it can be unequipped, an optional variable
 * scaling sell price when the type has an impact, and an optional novelty variable.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Item Type", menuName = "Cosplay Cafe/Item Type", order = 201)]
    public class ItemType : ScriptableObject
    {
        [Header("Item Definition")]
        public string itemKey;
        public string selectionKey;
        public bool canUnequip;

        [Header("Sellprice Modifier")]
        public bool itemHasImpact;
        public Variable sellPriceModifier;

        [Header("Novelty")]
        public Variable noveltyVariable;
    }
}
