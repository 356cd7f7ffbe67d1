/*
 * Data asset for one profile page, holding its key and notification key.
 */
using UnityEngine;
using MideLix.CosplayCafe.Menus;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Profile Page", menuName = "Cosplay Cafe/Profile", order = 503)]
    public class Profile : ScriptableObject
    {
        public string key;
        public string notificationKey;
    }
}
