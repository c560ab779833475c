// Stand-in for UnityEngine.Color (Unity engine): an RGBA colour with float channels in 0..1.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An RGBA colour with public float fields r, g, b, a; compares by value (usable as a dictionary key).
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        #region Fields

        /// <summary>Red channel.</summary>
        public float r;

        /// <summary>Green channel.</summary>
        public float g;

        /// <summary>Blue channel.</summary>
        public float b;

        /// <summary>Alpha channel.</summary>
        public float a;

        #endregion

        #region Properties

        /// <summary>(1, 1, 1, 1).</summary>
        public static Color white => new Color(1f, 1f, 1f, 1f);

        /// <summary>(0.5, 0.5, 0.5, 1).</summary>
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>(1, 0, 0, 1).</summary>
        public static Color red => new Color(1f, 0f, 0f, 1f);

        /// <summary>(0, 1, 0, 1).</summary>
        public static Color green => new Color(0f, 1f, 0f, 1f);

        /// <summary>Unity's yellow, (1, 0.92156863, 0.015686275, 1).</summary>
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        #endregion

        #region Methods

        /// <summary>Creates a colour from its four channels.</summary>
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>Exact channel equality.</summary>
        public bool Equals(Color other) =>
            r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is Color c && Equals(c);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        #endregion
    }
}
