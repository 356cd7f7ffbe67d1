/*
 * Sequence event asset that asks GameManager for a transition to targetState and then advances the
 * sequence immediately, without waiting for the transition.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Sequence Game State Change", menuName = "Cosplay Cafe/Sequence Events/Game State Change", order = 491)]
    public class ChangeGameStateEvent : SequenceEvent
    {
        [Header("Game State")]
        public GameState targetState;

        public override void ExecuteEvent(SequenceManager manager)
        {
            GameManager.Instance.ChangeGameStateTransition(targetState);
            manager.AdvanceSequence(0f);
        }
    }
}
