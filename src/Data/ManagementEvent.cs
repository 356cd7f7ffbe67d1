/*
 * Data asset for a management event with text keys, conditions and two sets of variable modifiers.
 * CheckIfValidEvent decides whether the event may occur. ApplyDayModifiers runs the day-begin set.
 * ApplyManagementModifiers and ApplyTemporaryManagementModifiers apply the management set for real
 * or only to temporary counterparts.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Management Event", menuName = "Cosplay Cafe/Management Event", order = 50)]
    public class ManagementEvent : ScriptableObject
    {
        [Header("Info")]
        public string key;
        public string nameKey;
        public string descriptionKey;
        public string modifierKey;

        [Header("Conditions")]
        public Condition[] conditions;

        [Header("Management Modifiers")]
        public VariableModifier[] dayBeginModifiers;
        public VariableModifier[] managementModifiers;

        public bool CheckIfValidEvent()
        {
            // An event with no conditions is always valid.
            if(conditions.Length == 0)
            {
                return true;
            }

            foreach(Condition condition in conditions)
            {
                // Every condition must pass, checked with false as its argument; the first failing
                // condition ends the check.
                if (condition.CheckModifierCondition(false) == false)
                {
                    return false;
                }
            }

            return true; 
        }

        public void ApplyDayModifiers()
        {
            // Each modifier uses its own temporaryImpact setting to choose how it is applied.
            foreach (VariableModifier modifier in dayBeginModifiers)
            {
                modifier.ApplyModifier(modifier.temporaryImpact);
            }
        }

        public void ApplyManagementModifiers()
        {
            foreach (VariableModifier modifier in managementModifiers)
            {
                modifier.ApplyModifier(modifier.temporaryImpact);
            }
        }

        public void ApplyTemporaryManagementModifiers()
        {
            foreach (VariableModifier modifier in managementModifiers)
            {
                // Only modifiers whose variable has a temporary counterpart are applied here, all
                // with true, matching Item.ApplyTemporaryModifiers.
                if(modifier.variable.temporaryCounterpart == true)
                {
                    modifier.ApplyModifier(true);
                }
            }
        }
    }
}
