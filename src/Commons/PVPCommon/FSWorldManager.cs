/*
 * Serves as a shared factory for Farseer physics worlds and bodies. Worlds take the gravity field,
 * which defaults to zero. Cars become dynamic, non-rotating boxes and walls become static boxes,
 * sized from the x and z extents of Unity bounds. All sizes, positions and velocities are divided
 * by 10 before reaching the physics world. Friction and restitution come from the current PVP rule
 * when each body is built.
 */
using System.Collections.Generic;

using UnityEngine;
using FarseerPhysics;

public class FSWorldManager {
	/// <summary>
	/// Read on each CreateWorld call, so a change affects only worlds created afterwards.
	/// </summary>
	public Vector2 gravity = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Applied to each new fixture; bodies that already exist keep their density.
	/// </summary>
	public float density = 1.0f;

	static FSWorldManager sInstance = null;

	public FSWorldManager() {
	}

	public static FSWorldManager GetInstance() {
		if (sInstance == null) {
			sInstance = new FSWorldManager();
		}
		return sInstance;
	}

	public FarseerPhysics.Dynamics.World CreateWorld() {
		return new FarseerPhysics.Dynamics.World(new Microsoft.Xna.Framework.FVector2(gravity.x, gravity.y));
	}

	public FarseerPhysics.Dynamics.Body CreateCarBody(FarseerPhysics.Dynamics.World world, CarInfo carInfo) {
		FarseerPhysics.Dynamics.Body body = new FarseerPhysics.Dynamics.Body(world);
		body.BodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
		// Keeping rotation fixed keeps each box aligned with the axes of the bounds it was built
		// from.
		body.FixedRotation = true;
		List<Microsoft.Xna.Framework.FVector2> tVertices = new List<Microsoft.Xna.Framework.FVector2>();
		Bounds carBound = carInfo.GetBounds();
		// The corners of a rectangle centred on the body origin, from the bounds' x and z sizes
		// scaled by 1/10; for example, size x 20 and z 40 give corners at ±1 and ±2.
		Vector3 p1 = new Vector3(-carBound.size.x * 0.5f, -carBound.size.z * 0.5f)/10;
		Vector3 p2 = new Vector3(carBound.size.x * 0.5f, -carBound.size.z * 0.5f)/10;
		Vector3 p3 = new Vector3(carBound.size.x * 0.5f, carBound.size.z * 0.5f)/10;
		Vector3 p4 = new Vector3(-carBound.size.x * 0.5f, carBound.size.z * 0.5f)/10;
		tVertices.Add(FSHelper.Vector3ToFVector2(p1));
		tVertices.Add(FSHelper.Vector3ToFVector2(p2));
		tVertices.Add(FSHelper.Vector3ToFVector2(p3));
		tVertices.Add(FSHelper.Vector3ToFVector2(p4));
		FarseerPhysics.Collision.Shapes.PolygonShape polygonShape = new FarseerPhysics.Collision.Shapes.PolygonShape(new FarseerPhysics.Common.Vertices(tVertices.ToArray()), density);
		FarseerPhysics.Dynamics.Fixture tFixture = body.CreateFixture(polygonShape);
		// The manager and its rule must already exist when a body is created.
		tFixture.Friction = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetCarFriction();
		tFixture.Restitution = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetCarRestitution();

		// Position and velocity use the same 1/10 scale as the shape, so values read back from the
		// body need multiplying by 10.
		body.Position = FSHelper.Vector3ToFVector2(carInfo.position/10);
		body.LinearVelocity = FSHelper.Vector3ToFVector2(carInfo.velocity/10);
		return body;
	}

	public void BodyToCar(CarInfo carInfo) {
	}

	public FarseerPhysics.Dynamics.Body CreateStaticBody(FarseerPhysics.Dynamics.World world, Bounds wallBound) {
		FarseerPhysics.Dynamics.Body body = new FarseerPhysics.Dynamics.Body(world);
		body.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
		body.FixedRotation = true;
		List<Microsoft.Xna.Framework.FVector2> tVertices = new List<Microsoft.Xna.Framework.FVector2>();
		// The same rectangle construction as for cars, built from the wall's bounds.
		Vector3 p1 = new Vector3(-wallBound.size.x * 0.5f, -wallBound.size.z * 0.5f)/10;
		Vector3 p2 = new Vector3(wallBound.size.x * 0.5f, -wallBound.size.z * 0.5f)/10;
		Vector3 p3 = new Vector3(wallBound.size.x * 0.5f, wallBound.size.z * 0.5f)/10;
		Vector3 p4 = new Vector3(-wallBound.size.x *0.5f, wallBound.size.z * 0.5f)/10;
		tVertices.Add(FSHelper.Vector3ToFVector2(p1));
		tVertices.Add(FSHelper.Vector3ToFVector2(p2));
		tVertices.Add(FSHelper.Vector3ToFVector2(p3));
		tVertices.Add(FSHelper.Vector3ToFVector2(p4));
		FarseerPhysics.Collision.Shapes.PolygonShape polygonShape = new FarseerPhysics.Collision.Shapes.PolygonShape(new FarseerPhysics.Common.Vertices(tVertices.ToArray()), density);
		FarseerPhysics.Dynamics.Fixture tFixture = body.CreateFixture(polygonShape);
		tFixture.Friction = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetWallFriction();
		tFixture.Restitution = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetWallRestitution();

		// Unlike a car, the wall is placed at its bounds centre, with z used as the second
		// coordinate, then scaled by 1/10.
		Vector3 pos = new Vector3(wallBound.center.x,wallBound.center.z);
		body.Position = FSHelper.Vector3ToFVector2(pos / 10);
		return body;
	}
}
