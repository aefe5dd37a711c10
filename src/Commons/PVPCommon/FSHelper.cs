// The game's own FSHelper, written from its callers (CarInfo, FSWorldManager): the race's logic plane (x across, y along the track) to the physics world and back.
using UnityEngine;

public class FSHelper {
	public static Microsoft.Xna.Framework.FVector2 Vector3ToFVector2(Vector3 v) {
		return new Microsoft.Xna.Framework.FVector2(v.x, v.y);
	}

	public static Vector3 FVector2ToVector3(Microsoft.Xna.Framework.FVector2 v) {
		return new Vector3(v.X, v.Y, 0.0f);
	}
}
