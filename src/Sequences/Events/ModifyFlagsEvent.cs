/*
 * Sequence event asset that applies each flag modifier in array order and then advances the
 * sequence immediately. An empty array only advances.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Modify Flags Event", menuName = "Cosplay Cafe/Sequence Events/Modify Flags", order = 492)]
    public class ModifyFlagsEvent : SequenceEvent
    {
        [Header("Flag Modifiers")]
        public FlagModifier[] flagModifiers;

        public override void ExecuteEvent(SequenceManager manager)
        {
            foreach (FlagModifier flag in flagModifiers)
            {
                flag.ApplyModifier();
            }

            manager.AdvanceSequence(0f);
        }
    }
}
