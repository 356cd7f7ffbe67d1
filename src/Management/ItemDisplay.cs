/*
 * Serializable pairing of an item slot with the UI button that displays it.
 */
using System;
using UnityEngine.UI;
using MideLix.CosplayCafe.Data;

namespace MideLix.CosplayCafe.Management
{
    [Serializable]
    public class ItemDisplay
    {
        public ItemSlot slot;
        public Button button;
    }
}
