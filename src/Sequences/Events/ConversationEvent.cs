/*
 * Sequence event asset that hands itself, with its message stack and textbox persistence flag, to
 * the manager's text processor and starts display. It does not call AdvanceSequence itself.
 */
using Malee;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Conversation", menuName = "Cosplay Cafe/Sequence Events/Conversation", order = 401)]
    public class ConversationEvent : SequenceEvent
    {
        [Header("Conversation")]
        public bool persistTextbox;

        [Reorderable]
        public MessageStack messages;

        public override void ExecuteEvent(SequenceManager manager)
        {
            manager.textProcessor.AddConversation(this);
            manager.textProcessor.DisplayText();
        }
    }
}
