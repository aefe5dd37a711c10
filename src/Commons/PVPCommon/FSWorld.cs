/*
 * Holds one physics world made by the shared FSWorldManager, with a settable operation time that
 * starts at the given value and a step time read from the value config.
 */
using FarseerPhysics.Dynamics;

using UnityEngine;

public class FSWorld {
	private long mOpTime;
	private int mStepTime;
	private World mWorld;

	public FSWorld(long lastTime) {
		mWorld = FSWorldManager.GetInstance().CreateWorld();
		mOpTime = lastTime;
		mStepTime = ConfigManager.GetInstance().GetValueConfig()["FSStepTime"].AsInt;
	}

	public World world {
		get {
			return mWorld;
		}
	}

	public long opTime {
		get {
			return mOpTime;
		}
		set {
			mOpTime = value;
		}
	}
}
