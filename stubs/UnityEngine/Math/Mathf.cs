// Stand-in for UnityEngine.Mathf (Unity engine): float math helpers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float math helpers.
    /// </summary>
    public static class Mathf
    {
        #region Methods

        /// <summary>Absolute value.</summary>
        public static float Abs(float f) => Math.Abs(f);

        /// <summary>Smaller of two values.</summary>
        public static float Min(float a, float b) => a < b ? a : b;

        /// <summary>Larger of two values.</summary>
        public static float Max(float a, float b) => a > b ? a : b;

        /// <summary>Clamps value to the range 0..1.</summary>
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        /// <summary>Rounds to the nearest int; halves go to the even neighbour.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        #endregion
    }
}
