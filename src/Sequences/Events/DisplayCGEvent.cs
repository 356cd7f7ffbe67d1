/*
 * Sequence event asset that unlocks a CG and, if the showCG setting is on, displays it. A null CG,
 * or showCG turned off, advances the sequence at once. The CG is unlocked even when it is not
 * shown.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Display CG", menuName = "Cosplay Cafe/Sequence Events/Display CG", order = 451)]
    public class DisplayCGEvent : SequenceEvent
    {
        public CG CG;
        [Tooltip("Should the sequence continue over the CG?")]
        public bool advanceOver;

        public override void ExecuteEvent(SequenceManager manager)
        {
            if (CG != null)
            {
                GlobalManager.Instance.UnlockCG(CG);
                if (GlobalManager.Instance.Settings.showCG)
                {
                    GameManager.Instance.GameCanvas.ShowCG(CG, advanceOver);

                    // Only when advanceOver is set does the sequence continue after 1.25 seconds
                    // over the visible CG. Otherwise this event does not advance it.
                    if (advanceOver)
                        manager.AdvanceSequence(1.25f);
                }
                else
                {
                    manager.AdvanceSequence(0f);
                }
            }
            else
                manager.AdvanceSequence(0f);
        }
    }
}
