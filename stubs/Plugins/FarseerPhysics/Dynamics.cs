// Stand-in for the Farseer Physics engine's World, Body and Fixture, written for this project from the
// scripts' calls; not the real library. A small rigid-body world: each Step moves the bodies by their
// velocities, finds overlapping convex polygons (see Contact), tells both bodies' OnCollision handlers when
// two start touching, and pushes dynamic bodies apart with a bounce along the contact normal.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static, Kinematic, Dynamic }

    // Called on a body's handlers when one of its fixtures (fixtureA) starts touching another (fixtureB);
    // returning false makes the world ignore that contact until the two separate.
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class World
    {
        readonly List<Body> mBodies = new List<Body>();
        readonly Dictionary<(Fixture, Fixture), Contact> mContacts = new Dictionary<(Fixture, Fixture), Contact>();

        public FVector2 Gravity;

        public World(FVector2 gravity) { Gravity = gravity; }

        public List<Body> BodyList { get { return mBodies; } }

        internal void AddBody(Body body) { mBodies.Add(body); }

        /// <summary>
        /// Each step here moves the bodies by one plain Euler step and then tests every pair of
        /// fixtures; Farseer instead runs a broad phase, an iterative velocity and position solver,
        /// sleeping and time-of-impact collision.
        /// </summary>
        public void Step(float dt)
        {
            foreach (Body b in mBodies)
            {
                if (!b.Enabled || b.BodyType == BodyType.Static) continue;
                if (b.BodyType == BodyType.Dynamic) b.LinearVelocity += Gravity * dt;
                b.Position += b.LinearVelocity * dt;
                if (!b.FixedRotation) b.Rotation += b.AngularVelocity * dt;
            }

            var touching = new Dictionary<(Fixture, Fixture), Contact>();
            for (int i = 0; i < mBodies.Count; i++)
            {
                for (int j = i + 1; j < mBodies.Count; j++)
                {
                    Body a = mBodies[i], b = mBodies[j];
                    if (!a.Enabled || !b.Enabled) continue;
                    if (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic) continue;
                    foreach (Fixture fa in a.FixtureList)
                        foreach (Fixture fb in b.FixtureList)
                            Touch(fa, fb, touching);
                }
            }
            mContacts.Clear();
            foreach (var pair in touching) mContacts.Add(pair.Key, pair.Value);
        }

        void Touch(Fixture fa, Fixture fb, Dictionary<(Fixture, Fixture), Contact> touching)
        {
            Contact contact;
            bool isNew = !mContacts.TryGetValue((fa, fb), out contact);
            if (isNew) contact = new Contact(fa, fb);
            if (!contact.Evaluate()) return;
            touching[(fa, fb)] = contact;
            if (isNew)
            {
                bool enabled = fa.Body.RaiseCollision(fa, fb, contact);
                enabled = fb.Body.RaiseCollision(fb, fa, contact) && enabled;
                contact.Enabled = enabled;
            }
            if (contact.Enabled && !fa.IsSensor && !fb.IsSensor) contact.Resolve();
        }
    }

    public class Body
    {
        readonly List<Fixture> mFixtures = new List<Fixture>();
        readonly World mWorld;

        public Body(World world)
        {
            mWorld = world;
            BodyType = BodyType.Static;
            Enabled = true;
            world.AddBody(this);
        }

        public World World { get { return mWorld; } }
        public BodyType BodyType { get; set; }
        public FVector2 Position { get; set; }
        public FVector2 LinearVelocity { get; set; }
        public float Rotation { get; set; }
        public float AngularVelocity { get; set; }
        public bool FixedRotation { get; set; }
        public bool Enabled { get; set; }
        public object UserData { get; set; }
        public List<Fixture> FixtureList { get { return mFixtures; } }

        public event OnCollisionEventHandler OnCollision;

        public bool IsSensor
        {
            get { return mFixtures.Count > 0 && mFixtures.TrueForAll(f => f.IsSensor); }
            set { foreach (Fixture f in mFixtures) f.IsSensor = value; }
        }
        public float Restitution { set { foreach (Fixture f in mFixtures) f.Restitution = value; } }
        public float Friction { set { foreach (Fixture f in mFixtures) f.Friction = value; } }

        // Density times area of the fixtures (1 when they have none).
        public float Mass
        {
            get
            {
                float mass = 0f;
                foreach (Fixture f in mFixtures) mass += f.Shape.Density * f.Shape.Area;
                // Any body type gets this mass here, at least 1; in Farseer, as in Box2D, static
                // and kinematic bodies have zero mass, and only a dynamic body without mass is
                // raised to 1.
                return mass > 0f ? mass : 1f;
            }
        }

        internal float InverseMass { get { return BodyType == BodyType.Dynamic ? 1f / Mass : 0f; } }

        public Fixture CreateFixture(Shape shape, object userData = null)
        {
            Fixture fixture = new Fixture(this, shape, userData);
            mFixtures.Add(fixture);
            return fixture;
        }

        // A point of the body's own frame in world space.
        public FVector2 GetWorldPoint(FVector2 local)
        {
            float c = (float)Math.Cos(Rotation), s = (float)Math.Sin(Rotation);
            return Position + new FVector2(c * local.X - s * local.Y, s * local.X + c * local.Y);
        }

        internal bool RaiseCollision(Fixture self, Fixture other, Contact contact)
        {
            if (OnCollision == null) return true;
            bool enabled = true;
            foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                enabled = handler(self, other, contact) && enabled;
            return enabled;
        }
    }

    public class Fixture
    {
        internal Fixture(Body body, Shape shape, object userData)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
            Friction = 0.2f;
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public object UserData { get; set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        public bool IsSensor { get; set; }
    }
}
