/*
 * Shared colour constants used by UI code.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Helpers
{
    public static class ColorReference
    {
        public static Color standard = new Color(0.18f, 0.17f, 0.16f);
        /// <summary>
        /// Static initializers run in textual order, so standard is already set here; this is the
        /// same RGB at half alpha.
        /// </summary>
        public static Color standardFaded = new Color(standard.r, standard.g, standard.b, 0.5f);
        public static Color green = new Color(0f, 0.745f, 0.086f);
        public static Color red = new Color(0.788f, 0f, 0f);
        public static Color blue = new Color(0f, 0.4f, 0.698f);
    }
}
