/*
 * Sequence event asset that chooses the next sequence by whether the request is fulfilled at the
 * moment the event runs. It queues either fullfiledSequence or pendingSequence and starts it; both
 * branches make the same two calls.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Request Branch", menuName = "Cosplay Cafe/Sequence Events/Request Branch", order = 422)]
    public class RequestBranchEvent : SequenceEvent
    {
        public Request request;

        public Sequence fullfiledSequence;
        public Sequence pendingSequence;

        public override void ExecuteEvent(SequenceManager manager)
        {
            if (request.CheckRequestFullfilment())
            {
                manager.QueueSequence(fullfiledSequence);
                manager.StartSequence();
            }
            else
            {
                manager.QueueSequence(pendingSequence);
                manager.StartSequence();
            }
        }
    }

}
