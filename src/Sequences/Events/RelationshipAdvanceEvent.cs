/*
 * Sequence event asset that shows a relationship advance for one character on the game canvas. It
 * then adds 1 to three variables: the character's own, its group's and GameManager's total. It
 * does not advance the sequence.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Relationship Advance", menuName = "Cosplay Cafe/Sequence Events/Relationship Advance", order = 441)]
    public class RelationshipAdvanceEvent : SequenceEvent
    {
        public Character characterAdvance;

        public override void ExecuteEvent(SequenceManager manager)
        {
            GameManager gM = GameManager.Instance;

            gM.GameCanvas.AdvanceRelationship(characterAdvance);

            gM.IncrementVariableValue(characterAdvance.relationshipVariable, 1f);
            gM.IncrementVariableValue(characterAdvance.group.relationshipVariable, 1f);
            gM.IncrementVariableValue(GameManager.Instance.totalRelationships, 1f);
        }
    }
}
