/*
 * Defines a boolean flag asset with a key and starting value, and a serializable modifier that
 * writes a chosen value for a flag.
 */
using System;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Data
{
    [CreateAssetMenu(fileName = "New Flag", menuName = "Cosplay Cafe/Flag", order = 2)]
    public class Flag : ScriptableObject
    {
        public string flagKey;
        public bool startingValue;
    }

    [Serializable]
    public class FlagModifier
    {
        public Flag flag;
        public bool newValue;

        public void ApplyModifier()
        {
            // Writes the value through the GameManager singleton, so it must exist when this runs.
            GameManager.Instance.SetFlagValue(flag, newValue);
        }
    }
}
