/*
 * Defines an item slot asset, with its key, accepted item type, equip sound, and whether it must
 * be filled and with which default item. Also defines a serializable pairing of a slot with the
 * item currently in it.
 */
using System;
using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Item Slot", menuName = "Cosplay Cafe/Item Slot", order = 202)]
    public class ItemSlot : ScriptableObject
    {
        public string slotKey;
        public ItemType type;

        [FMODUnity.EventRef]
        public string equipSoundEvent;

        [Header("Equip Required?")]
        public bool equipRequired;
        public Item defaultItem;
    }

    [Serializable]
    public class EquippedItem
    {
        public ItemSlot slot;
        public Item item;
    }
}
