using System;
using System.Collections.Generic;
using UnityEngine;

namespace MideLix.Pools
{
    /// <summary>
    /// A value of a pool and its weight in the draw.
    /// </summary>
    [Serializable]
    public class PoolVariable
    {
        public object value;
        public int weight;

        public PoolVariable(object value, int weight)
        {
            this.value = value;
            this.weight = weight;
        }
    }

    [Serializable]
    public class PoolTable
    {
        public List<PoolVariable> variables = new List<PoolVariable>();

        public void AddVariable(PoolVariable variable)
        {
            variables.Add(variable);
        }
    }

    public static class Pool
    {
        /// <summary>
        /// Draws one value at random in proportion to the weights (those of 0 or less never come up).
        /// An empty table, or one without a positive weight, gives default(T); so does a null value.
        /// </summary>
        public static T Fetch<T>(PoolTable table)
        {
            int total = 0;

            foreach (PoolVariable variable in table.variables)
            {
                if (variable.weight > 0)
                {
                    total += variable.weight;
                }
            }

            if (total <= 0)
            {
                return default(T);
            }

            int roll = UnityEngine.Random.Range(0, total);

            foreach (PoolVariable variable in table.variables)
            {
                if (variable.weight <= 0)
                {
                    continue;
                }

                if (roll < variable.weight)
                {
                    return variable.value is T result ? result : default(T);
                }

                roll -= variable.weight;
            }

            return default(T);
        }
    }

    /// <summary>
    /// A pool table set in the scene.
    /// </summary>
    public class PoolStandalone : MonoBehaviour
    {
        public PoolTable poolTable;
    }
}
