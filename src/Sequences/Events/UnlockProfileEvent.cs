/*
 * Sequence event asset that unlocks a profile through GlobalManager when one is assigned. A null
 * profile is skipped, and the sequence advances immediately in both cases.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Profile Unlock", menuName = "Cosplay Cafe/Sequence Events/Profile Unlock", order = 443)]
    public class UnlockProfileEvent : SequenceEvent
    {
        public Profile profile;

        public override void ExecuteEvent(SequenceManager manager)
        {
            if (profile != null)
            {
                GlobalManager.Instance.UnlockProfile(profile);
            }
            manager.AdvanceSequence(0f);
        }
    }
}
