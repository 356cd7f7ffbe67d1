/*
 * Sequence event asset that applies each variable modifier in array order and then advances the
 * sequence immediately. Each modifier receives its own temporaryImpact value as the argument.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Modify Variables Event", menuName = "Cosplay Cafe/Sequence Events/Modify Variables", order = 493)]
    public class ModifyVariablesEvent : SequenceEvent
    {
        [Header("Variable Modifiers")]
        public VariableModifier[] variableModifiers;

        public override void ExecuteEvent(SequenceManager manager)
        {
            foreach (VariableModifier modifier in variableModifiers)
            {
                modifier.ApplyModifier(modifier.temporaryImpact);
            }

            manager.AdvanceSequence(0f);
        }
    }
}
