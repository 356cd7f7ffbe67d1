/*
 * Variables are assets holding a key, a starting value and whether they also have a temporary
 * value. Their values are read and written through the GameManager. A VariableModifier adds its
 * number to one variable's main or temporary value, but only after all its Conditions pass. Each
 * Condition compares a variable's current value with a fixed number using one ConditionType.
 */
using System;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Variable", menuName = "Cosplay Cafe/Variable", order = 1)]
    public class Variable : ScriptableObject
    {
        public string key;
        public float startingValue;
        /// <summary>
        /// When true, GameManager keeps a second, temporary value for this variable, separate from
        /// the main one.
        /// </summary>
        public bool temporaryCounterpart;
    }

    [Serializable]
    public class VariableModifier
    {
        public Variable variable;
        public bool temporaryImpact;
        public float value;
        /// <summary>
        /// It starts empty, so a modifier built without conditions is never blocked by them.
        /// </summary>
        public Condition[] conditions = new Condition[0];

        /// <summary>
        /// Adds the value to the variable's main or temporary value when every condition holds; says whether it did.
        /// </summary>
        public bool ApplyModifier(bool temporary)
        {
            foreach (Condition condition in conditions)
            {
                if (!condition.CheckModifierCondition(temporary))
                {
                    return false;
                }
            }

            GameManager gameManager = GameManager.Instance;

            if (!temporary)
            {
                // The main value changes by increment. The temporary value below is instead read,
                // summed and written back.
                gameManager.IncrementVariableValue(variable, value);
                return true;
            }

            // A variable without a temporary counterpart has no temporary value to change
            if (!variable.temporaryCounterpart)
            {
                return false;
            }

            // Example: with a temporary value of 8 and a value of -3, the temporary value becomes
            // 5.
            gameManager.SetVariableValue(variable, gameManager.GetVariableValue(variable, true) + value, true);
            return true;
        }

        public bool ApplyModifier()
        {
            // The modifier's own temporaryImpact picks which value changes.
            return ApplyModifier(temporaryImpact);
        }
    }

    public enum ConditionType
    {
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual
    }

    [Serializable]
    public class Condition
    {
        public Variable variable;
        public ConditionType comparison;
        public float value;

        /// <summary>
        /// Compares the variable's main or temporary value (the main one when it has no temporary counterpart).
        /// </summary>
        public bool CheckModifierCondition(bool temporary)
        {
            float current = GameManager.Instance.GetVariableValue(variable, temporary && variable.temporaryCounterpart);

            switch (comparison)
            {
                case ConditionType.Equal:
                    // This is exact float equality, so 2.9999 is not Equal to 3.
                    return current == value;
                case ConditionType.NotEqual:
                    return current != value;
                case ConditionType.Greater:
                    return current > value;
                case ConditionType.GreaterOrEqual:
                    return current >= value;
                case ConditionType.Less:
                    return current < value;
                case ConditionType.LessOrEqual:
                    return current <= value;
            }

            // Reached only when comparison holds a number outside the six named values.
            return false;
        }
    }
}
