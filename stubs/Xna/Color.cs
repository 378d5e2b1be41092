// Stand-in for XNA Game Studio 3.1: Color (in Microsoft.Xna.Framework.Graphics, as in 3.1), a mutable
// RGBA byte struct whose R, G, B, A properties are its serialized form, with the named colours used.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private byte r, g, b, a;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public byte R { get { return r; } set { r = value; } }
        public byte G { get { return g; } set { g = value; } }
        public byte B { get { return b; } set { b = value; } }
        public byte A { get { return a; } set { a = value; } }

        /// <summary>The red, green and blue channels divided by 255.</summary>
        public Vector3 ToVector3() { return new Vector3(r / 255f, g / 255f, b / 255f); }

        /// <summary>
        /// This stub defines only these twelve named colours, with XNA's channel values; XNA's
        /// Color has many more named colours, so any other name will not compile against it.
        /// </summary>
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color DarkBlue { get { return new Color(0, 0, 139); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0); } }
        public static Color DarkOrange { get { return new Color(255, 140, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        private static readonly Dictionary<string, Color> Named = new Dictionary<string, Color>
        {
            { "Black", Black }, { "Blue", Blue }, { "DarkBlue", DarkBlue }, { "DarkGray", DarkGray },
            { "DarkGreen", DarkGreen }, { "DarkOrange", DarkOrange }, { "Gray", Gray }, { "Green", Green },
            { "Red", Red }, { "White", White },
            { "WhiteSmoke", WhiteSmoke }, { "Yellow", Yellow },
        };

        /// <summary>The name of the named colour whose ToVector3() is exactly this, else null.</summary>
        internal static string NameOf(Vector3 rgb)
        {
            foreach (KeyValuePair<string, Color> named in Named)
                if (named.Value.ToVector3() == rgb) return named.Key;
            return null;
        }

        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return (r << 24) | (g << 16) | (b << 8) | a; }
        public override string ToString() { return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", r, g, b, a); }
    }
}
