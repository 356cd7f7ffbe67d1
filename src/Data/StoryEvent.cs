/*
 * A story event pairs a sequence and its music event with conditions, and it is valid only when
 * all of them hold.
 */
using UnityEngine;
using MideLix.CosplayCafe.Sequences;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Story Event", menuName = "Cosplay Cafe/Story Event", order = 51)]
    public class StoryEvent : ScriptableObject
    {
        [Header("Sequence")]
        public Sequence sequence;
        [FMODUnity.EventRef]
        public string musicEvent;

        [Header("Conditions")]
        public Condition[] conditions;

        public bool CheckIfValidEvent()
        {
            foreach (Condition condition in conditions)
            {
                // Passing false compares main values. An empty conditions array leaves the event
                // valid.
                if (!condition.CheckModifierCondition(false))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
