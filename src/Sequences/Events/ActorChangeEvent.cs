/*
 * Sequence event asset that changes the manager's cast in a fixed order: it registers new actors
 * first, then replaces changed ones, then removes listed characters. After that it advances the
 * sequence with no delay. Each of the three arrays must be non-null, because its Length is read.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Actor Change Event", menuName = "Cosplay Cafe/Sequence Events/Actor Change", order = 402)]
    public class ActorChangeEvent : SequenceEvent
    {
        [Header("Actors to Add")]
        public CharacterActor[] actorsToAdd;

        [Header("Actors to Change")]
        public CharacterActor[] actorsToChange;

        [Header("Actors to Remove")]
        public Character[] actorsToRemove;

        public override void ExecuteEvent(SequenceManager manager)
        {
            if (actorsToAdd.Length > 0)
            {
                foreach (CharacterActor actorData in actorsToAdd)
                {
                    SequenceActor newActor = actorData.CreateActor();
                    manager.RegisterActor(newActor);
                }
            }

            if (actorsToChange.Length > 0)
            {
                foreach (CharacterActor actorData in actorsToChange)
                {
                    // A change is a removal by character followed by registering a freshly created
                    // actor for that character.
                    manager.RemoveActor(actorData.character);

                    SequenceActor newActor = actorData.CreateActor();
                    manager.RegisterActor(newActor);
                }
            }

            if (actorsToRemove.Length > 0)
            {
                foreach (Character character in actorsToRemove)
                {
                    manager.RemoveActor(character);
                }
            }

            manager.AdvanceSequence(0f);
        }
    }
}
