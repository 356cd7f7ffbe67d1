/*
 * Sequence event asset that unlocks each listed term through GlobalManager, in array order, and
 * then advances the sequence immediately. An empty array only advances, but the array itself must
 * be non-null.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Terms Unlock", menuName = "Cosplay Cafe/Sequence Events/Terms Unlock", order = 444)]
    public class UnlockTermsEvent : SequenceEvent
    {
        public Term[] terms;

        public override void ExecuteEvent(SequenceManager manager)
        {
            if (terms.Length > 0)
            {
                foreach (Term term in terms)
                {
                    GlobalManager.Instance.UnlockTerm(term);
                }
            }
            manager.AdvanceSequence(0f);
        }
    }
}
