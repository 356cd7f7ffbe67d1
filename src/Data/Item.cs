/*
 * Data asset for one shop item: its texts, icon, type, group link, unlock and sell prices,
 * instance prefab, and the variable modifiers it applies. ApplyModifiers applies either all
 * modifiers or a random subset. ApplyTemporaryModifiers applies only the modifiers whose variable
 * has a temporary counterpart, passing true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Item", menuName = "Cosplay Cafe/Item", order = 200)]
    public class Item : ScriptableObject
    {
        [Header("Information")]
        [FormerlySerializedAs("itemKey")]
        public string key;
        public string nameKey;
        public string descriptionKey;
        public string modifierKey;
        [AssetIcon]
        public Sprite icon;
        public ItemType type;
        public Group groupAssociation;

        [Header("Economics")]
        public int itemUnlockPrice;
        public float itemSellPrice;

        [Header("Instance")]
        public GameObject instance;

        [Header("Variable Modifiers")]
        public int randomVariablesToPick;
        public VariableModifier[] variableModifiers;

        /// <summary>
        /// Applies the variable modifiers of this item to the current variable value.
        /// </summary>
        public void ApplyModifiers()
        {
            // A positive randomVariablesToPick switches to random mode, and the return below skips
            // the apply-all loop.
            if(randomVariablesToPick > 0)
            {
                int variablesLeftToApply = randomVariablesToPick;
                int loopTimes = 0;

                //Create a copy list of variables
                List<VariableModifier> variables = new List<VariableModifier>();
                // Chosen modifiers are removed from this copy, not from the asset's array, so the
                // same item rolls from its full list on every call.
                variables.AddRange(variableModifiers);

                // The loop stops after enough successes or after three times as many draws as
                // wanted. Example: picking 2 from 4 modifiers ends after 2 successful applies or 6
                // draws, whichever comes first.
                while (variablesLeftToApply != 0 && loopTimes < randomVariablesToPick * 3) //Limit the number of attempts
                {
                    int roll = Random.Range(0, variables.Count);
                    VariableModifier chosenVariable = variables[roll];

                    // A modifier is removed and counted only when ApplyModifier returns true; when
                    // it returns false, the modifier stays in the list and can be drawn again.
                    if (chosenVariable.ApplyModifier(chosenVariable.temporaryImpact))
                    {
                        variables.Remove(chosenVariable);
                        variablesLeftToApply--;
                    }

                    loopTimes++;
                }

                return;
            }

            // Reached only when randomVariablesToPick is zero or negative; each modifier is then
            // applied once, in array order.
            foreach (VariableModifier modifier in variableModifiers)
            {
                modifier.ApplyModifier(modifier.temporaryImpact);
            }
        }

        /// <summary>
        /// Applies the variable modifiers of this item to the current variable temporary value.
        /// </summary>
        public void ApplyTemporaryModifiers()
        {
            foreach (VariableModifier modifier in variableModifiers)
            {
                // Modifiers whose variable has no temporary counterpart are skipped, so this
                // preview only touches temporary values.
                if(modifier.variable.temporaryCounterpart == true)
                {
                    modifier.ApplyModifier(true);
                }
            }
        }
    }
}
