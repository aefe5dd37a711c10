// Stand-in for the Farseer Physics engine's 2D vector (XNA's Vector2 renamed FVector2), written for this
// project from the scripts' calls and what the stand-in physics needs; not the real library.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    public struct FVector2 : IEquatable<FVector2>
    {
        public float X;
        public float Y;

        public FVector2(float x, float y) { X = x; Y = y; }
        public FVector2(float value) { X = value; Y = value; }

        public static FVector2 Zero { get { return new FVector2(0f, 0f); } }
        public static FVector2 One { get { return new FVector2(1f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }

        // Makes this vector one unit long; a zero vector stays zero.
        public void Normalize()
        {
            float len = Length();
            if (len > 0f) { X /= len; Y /= len; }
        }

        public static FVector2 Normalize(FVector2 v) { v.Normalize(); return v; }
        public static float Dot(FVector2 a, FVector2 b) { return a.X * b.X + a.Y * b.Y; }
        public static float Distance(FVector2 a, FVector2 b) { return (a - b).Length(); }
        public static float DistanceSquared(FVector2 a, FVector2 b) { return (a - b).LengthSquared(); }

        public static FVector2 operator +(FVector2 a, FVector2 b) { return new FVector2(a.X + b.X, a.Y + b.Y); }
        public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.X - b.X, a.Y - b.Y); }
        public static FVector2 operator -(FVector2 a) { return new FVector2(-a.X, -a.Y); }
        public static FVector2 operator *(FVector2 a, float s) { return new FVector2(a.X * s, a.Y * s); }
        public static FVector2 operator *(float s, FVector2 a) { return new FVector2(a.X * s, a.Y * s); }
        public static FVector2 operator /(FVector2 a, float s) { return new FVector2(a.X / s, a.Y / s); }
        public static bool operator ==(FVector2 a, FVector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(FVector2 a, FVector2 b) { return !(a == b); }

        public bool Equals(FVector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is FVector2 && this == (FVector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() * 31 + Y.GetHashCode(); }

        // XNA's text form, which the race's logs record: {X:1.5 Y:-2}
        public override string ToString()
        {
            return "{X:" + X.ToString(CultureInfo.InvariantCulture) + " Y:" + Y.ToString(CultureInfo.InvariantCulture) + "}";
        }
    }
}
