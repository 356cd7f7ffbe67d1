/*
 * Data asset describing one character, with the group, voice event, name box sprite, relationship
 * variable and sequences, the profiles and CG that can be unlocked, and a profile button set.
 * CheckIfCharacterComplete reports completion by looking up each unlockable in GlobalManager.
 */
using UnityEngine;
using System.Collections.Generic;
using MideLix.CosplayCafe.Menus;
using MideLix.CosplayCafe.Sequences;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Character", menuName = "Cosplay Cafe/Character", order = 100)]
    public class Character : ScriptableObject
    {
        [Header("Information")]
        public string nameKey;
        public Group group;
        [AssetIcon]
        public Sprite icon;

        [Header("Display")]
        [FMODUnity.EventRef]
        public string voiceSoundEvent;

        public Sprite nameBoxSprite;

        [Header("Relationships")]
        public Variable relationshipVariable;
        public List<Sequence> relationshipSequences;
        public List<Sequence> postRelationshipSequences;

        [Header("Unlockable Profiles")]
        public Profile mainProfile;
        public List<Profile> profiles;
        public CG CG;

        [Space(10)]
        public ButtonSet profileSet;

        /// <summary>
        /// Checks if all assets, information & photos of this character have been seen
        /// </summary>
        public bool CheckIfCharacterComplete()
        {
            // The main profile is checked first and has no null guard, so it must be assigned.
            if (!GlobalManager.Instance.ContainsProfile(mainProfile))
            {
                return false;
            }

            // An empty profiles list passes this step, so a character can be complete with only
            // its main profile and CG.
            if(profiles.Count > 0)
            {
                foreach(Profile profile in profiles)
                {
                    if(!GlobalManager.Instance.ContainsProfile(profile))
                    {
                        return false;
                    }
                }
            }

            // A character without a CG skips this check, so completion then rests on the profiles
            // alone.
            if(CG != null)
            {
                if (!GlobalManager.Instance.ContainsCG(CG))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
