/*
 * Single asset listing the game's groups, characters, items, item types, management events, CGs,
 * terms and requests. It is placed last in the create menu through order int.MaxValue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "Game Reference", menuName = "Cosplay Cafe/Reference", order = int.MaxValue)]
    public class Reference : ScriptableObject
    {
        [Header("Groups")]
        public List<Group> groups;

        [Header("Characters")]
        public List<Character> characters;

        [Header("Items")]
        public List<Item> items;
        public List<ItemType> itemTypes;

        public List<ManagementEvent> managementEvents;

        [Header("Unlockables")]
        public List<CG> CG;
        public List<Term> terms;

        public List<Request> requests;
    }
}
