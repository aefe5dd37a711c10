// Stand-in for the Farseer Physics engine's Contact, written for this project from the scripts' calls; not
// the real library. Two fixtures' convex polygons are tested in world space by separating axes (the edge
// normals of both); the axis of least overlap gives the normal (from FixtureA to FixtureB) and the depth.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        FVector2 mNormal;
        FixedArray2<FVector2> mPoints;
        float mDepth;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
            Enabled = true;
        }

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        // False when an OnCollision handler refused the contact: the bodies then pass through each other.
        public bool Enabled { get; set; }
        public bool IsTouching { get; private set; }
        public int PointCount { get; private set; }

        // The unit normal from FixtureA to FixtureB and the world points where they touch (PointCount of them).
        public void GetWorldManifold(out FVector2 normal, out FixedArray2<FVector2> points)
        {
            normal = mNormal;
            points = mPoints;
        }

        static FVector2[] WorldPolygon(Fixture f)
        {
            // Only polygon fixtures are handled here, and any other shape fails this cast. Farseer
            // itself also collides circles, edges and chains.
            Vertices local = ((PolygonShape)f.Shape).Vertices;
            var world = new FVector2[local.Count];
            for (int i = 0; i < world.Length; i++) world[i] = f.Body.GetWorldPoint(local[i]);
            return world;
        }

        static void Project(FVector2[] poly, FVector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (FVector2 p in poly)
            {
                float d = FVector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static bool Inside(FVector2[] poly, FVector2 p, float margin)
        {
            float sign = new Vertices(poly).GetSignedArea() >= 0f ? 1f : -1f;
            for (int i = 0; i < poly.Length; i++)
            {
                FVector2 e = poly[(i + 1) % poly.Length] - poly[i], d = p - poly[i];
                if ((e.X * d.Y - e.Y * d.X) * sign < -margin * e.Length()) return false;
            }
            return true;
        }

        // Tests the two polygons where their bodies are now; true while they overlap or are closer than
        // Settings.LinearSlop.
        internal bool Evaluate()
        {
            FVector2[] a = WorldPolygon(FixtureA), b = WorldPolygon(FixtureB);
            float best = float.MaxValue;
            FVector2 bestNormal = FVector2.Zero;
            foreach (FVector2[] poly in new[] { a, b })
            {
                for (int i = 0; i < poly.Length; i++)
                {
                    FVector2 e = poly[(i + 1) % poly.Length] - poly[i];
                    FVector2 axis = new FVector2(-e.Y, e.X);
                    if (axis.LengthSquared() < 1e-12f) continue;
                    axis.Normalize();
                    float minA, maxA, minB, maxB;
                    Project(a, axis, out minA, out maxA);
                    Project(b, axis, out minB, out maxB);
                    float pushForward = maxA - minB, pushBack = maxB - minA;
                    float depth = Math.Min(pushForward, pushBack);
                    if (depth < best)
                    {
                        best = depth;
                        bestNormal = pushForward <= pushBack ? axis : -axis;
                    }
                }
            }
            IsTouching = best > -Settings.LinearSlop;
            if (!IsTouching) return false;
            mNormal = bestNormal;
            mDepth = best;

            var points = new List<FVector2>();
            foreach (FVector2 p in b) if (Inside(a, p, Settings.LinearSlop)) points.Add(p);
            foreach (FVector2 p in a) if (Inside(b, p, Settings.LinearSlop)) points.Add(p);
            if (points.Count == 0)
            {
                FVector2 deepest = b[0];
                foreach (FVector2 p in b) if (FVector2.Dot(p, mNormal) < FVector2.Dot(deepest, mNormal)) deepest = p;
                points.Add(deepest);
            }
            PointCount = Math.Min(points.Count, 2);
            mPoints = new FixedArray2<FVector2> { Item0 = points[0], Item1 = PointCount > 1 ? points[1] : points[0] };
            return true;
        }

        // Moves the bodies apart along the normal (in inverse proportion to their masses; static and
        // kinematic bodies do not move) and, if they are approaching, exchanges an impulse that makes them
        // bounce by the larger restitution, with friction along the contact.
        internal void Resolve()
        {
            Body bodyA = FixtureA.Body, bodyB = FixtureB.Body;
            float ia = bodyA.InverseMass, ib = bodyB.InverseMass;
            if (ia + ib <= 0f) return;
            float push = Math.Max(mDepth, 0f) / (ia + ib);
            bodyA.Position -= mNormal * (push * ia);
            bodyB.Position += mNormal * (push * ib);

            FVector2 relative = bodyB.LinearVelocity - bodyA.LinearVelocity;
            float approach = FVector2.Dot(relative, mNormal);
            if (approach >= 0f) return;
            float restitution = Math.Max(FixtureA.Restitution, FixtureB.Restitution);
            float j = -(1f + restitution) * approach / (ia + ib);
            bodyA.LinearVelocity -= mNormal * (j * ia);
            bodyB.LinearVelocity += mNormal * (j * ib);

            relative = bodyB.LinearVelocity - bodyA.LinearVelocity;
            FVector2 tangent = relative - mNormal * FVector2.Dot(relative, mNormal);
            float slide = tangent.Length();
            if (slide < 1e-6f) return;
            tangent /= slide;
            float friction = (float)Math.Sqrt(Math.Max(FixtureA.Friction, 0f) * Math.Max(FixtureB.Friction, 0f));
            float jt = Math.Min(slide / (ia + ib), friction * j);
            bodyA.LinearVelocity += tangent * (jt * ia);
            bodyB.LinearVelocity -= tangent * (jt * ib);
        }
    }
}
