// Stand-in for the Farseer Physics engine's common types (Settings, Vertices, FixedArray2), written for this
// project from the scripts' calls; not the real library.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics
{
    public static class Settings
    {
        // Bodies closer than this (metres) still count as touching, so a body resting against another keeps
        // one contact instead of starting a new one (and a new OnCollision) every step.
        public static float LinearSlop = 0.005f;
    }
}

namespace FarseerPhysics.Common
{
    // A polygon's corners in the body's own frame, in order around the polygon.
    public class Vertices : List<FVector2>
    {
        public Vertices() { }
        public Vertices(int capacity) : base(capacity) { }
        public Vertices(IEnumerable<FVector2> vertices) : base(vertices) { }

        // Signed area: positive when the corners go counter-clockwise.
        public float GetSignedArea()
        {
            float area = 0f;
            for (int i = 0; i < Count; i++)
            {
                FVector2 a = this[i], b = this[(i + 1) % Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area * 0.5f;
        }
    }

    // Two values held inline, as the contact points of a manifold.
    public struct FixedArray2<T>
    {
        public T Item0;
        public T Item1;

        public T this[int index]
        {
            get
            {
                if (index == 0) return Item0;
                if (index == 1) return Item1;
                throw new System.IndexOutOfRangeException();
            }
            set
            {
                if (index == 0) Item0 = value;
                else if (index == 1) Item1 = value;
                else throw new System.IndexOutOfRangeException();
            }
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public float Density { get; set; }
        internal abstract float Area { get; }
    }

    // A convex polygon.
    public class PolygonShape : Shape
    {
        public Vertices Vertices { get; private set; }

        public PolygonShape(Vertices vertices, float density)
        {
            Vertices = new Vertices(vertices);
            Density = density;
        }

        internal override float Area { get { return System.Math.Abs(Vertices.GetSignedArea()); } }
    }
}
