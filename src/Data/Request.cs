/*
 * Checks a request against the GameManager's equipped items and reports it to the GameManager once
 * every required item is equipped. A passing check therefore has a side effect.
 */
using System.Collections.Generic;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Request", menuName = "Cosplay Cafe/Request", order = 502)]
    public class Request : ScriptableObject
    {
        [Header("Information")]
        public string key;
        public Character character;

        [Header("Requirements")]
        public List<Item> itemsRequired;
        public string requestReminder;

        /// <summary>
        /// True when every required item is equipped; the request is then fulfilled.
        /// </summary>
        public bool CheckRequestFullfilment()
        {
            GameManager gameManager = GameManager.Instance;

            foreach (Item item in itemsRequired)
            {
                // A required item counts only when some equipped entry holds that same item. The
                // first missing item ends the check without contacting the GameManager. An empty
                // itemsRequired list skips the loop and counts as fulfilled.
                if (!gameManager.equippedItems.Exists(x => x.item == item))
                {
                    return false;
                }
            }

            // This runs on every passing check, so checking twice calls RequestFullfilled twice.
            gameManager.RequestFullfilled(this);
            return true;
        }
    }
}
