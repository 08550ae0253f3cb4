// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.Color: packed 32-bit colour (A in the high byte, then R, G, B).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            packedValue = (uint)a << 24 | (uint)r << 16 | (uint)g << 8 | b;
        }

        public Color(float r, float g, float b) : this(ToByte(r), ToByte(g), ToByte(b))
        {
        }

        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z)
        {
        }

        public Color(Vector4 vector) : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), ToByte(vector.W))
        {
        }

        public Color(Color rgb, float a) : this(rgb.R, rgb.G, rgb.B, ToByte(a))
        {
        }

        private static byte ToByte(float value)
        {
            return (byte)(Math.Clamp(value, 0f, 1f) * 255f + 0.5f);
        }

        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        public byte A { get { return (byte)(packedValue >> 24); } set { packedValue = (packedValue & 0x00FFFFFFu) | (uint)value << 24; } }
        public byte R { get { return (byte)(packedValue >> 16); } set { packedValue = (packedValue & 0xFF00FFFFu) | (uint)value << 16; } }
        public byte G { get { return (byte)(packedValue >> 8); } set { packedValue = (packedValue & 0xFFFF00FFu) | (uint)value << 8; } }
        public byte B { get { return (byte)packedValue; } set { packedValue = (packedValue & 0xFFFFFF00u) | value; } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }

        public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }

        public bool Equals(Color other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
    }
}
