/*
 * Data asset for one cosplay group: its texts, icon, circle sprite, music event, and the variables
 * it starts with. It also holds the variables read for its relationship, interest, payment and
 * tips, plus the prefabs used as its cosplayer sprites in the breakdown.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Cosplay Group", menuName = "Cosplay Cafe/Cosplay Group", order = 101)]
    public class Group : ScriptableObject
    {
        [Header("Information")]
        public string nameKey;
        public string descriptionKey;
        [AssetIcon]
        public Sprite icon;
        public Sprite circle;
        [FMODUnity.EventRef]
        public string groupMusicEvent;

        [Header("Starting Variables")]
        public Variable[] startingVariables;

        [Header("Reference Variables")]
        public Variable relationshipVariable;
        public Variable interestVariable;
        public Variable paymentModifier;
        public Variable tipBaseValue;
        public Variable tipModifier;

        [Header("Breakdown Sprites")]
        public GameObject[] spriteCosplayers;
    }
}
