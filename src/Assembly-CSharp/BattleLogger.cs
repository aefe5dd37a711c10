/*
 * Records each car's state at every confirmed network turn and can check a later run against a
 * recorded log. On each confirmation it builds a snapshot of all cars keyed by player id. The
 * snapshot is either stored under the turn number or, in check mode, compared against the snapshot
 * stored for that turn. An error is logged on the first of pos, vel or opTime that differs.
 */
using UnityEngine;
using SimpleJSON;

public class BattleLogger : MonoBehaviour
{
	/// <summary>
	/// Set only in Start, so both instance getters return null until this component has started.
	/// </summary>
	private static BattleLogger sInstance = null;
	private JSONClass mLogger = new JSONClass();
	private JSONClass mCheckLogger;
	private bool mIsChecking = false;

	void Start ()
	{
		sInstance = this;
		StartLog ();
	}

	public BattleLogger GetInsance()
	{
		return 	sInstance;
	}
	
	public void StartLog()
	{
		PVPMgrProvider.Get().GetMgr().onConfirmNetDel += OnConfirmFrame;

		// Starting a log discards any earlier recording.
		mLogger = new JSONClass();
	}

	void OnConfirmFrame()
	{
		FrameHandler fh = PVPMgrProvider.Get().GetMgr().GetFrameHandler();

		if (fh == null)
			return;

		JSONClass frame = new JSONClass();
        foreach (var car in fh.GetCarInfos())
        {
			frame[car.GetPlayerId()] = car.ToJson();
        }

		// In check mode nothing is added to mLogger; the current snapshot is used only for
		// comparison.
		if (mIsChecking) 
		{
			// Turns are keyed by the string form of the turn number, matching how the recording
			// branch stores them.
			JSONClass carJsonClass = mCheckLogger[PVPMgrProvider.Get().GetMgr().mCurNetLsTurn.ToString()].AsObject;

			if (carJsonClass != null)
			{
				for (int i = 0; i < carJsonClass.Count; i++)
				{
					string key = carJsonClass.GetKey(i);
					JSONNode frameCarInfo = frame[key];
					JSONNode carInfo = carJsonClass [key];
					// A car present in the recorded turn but absent now is reported too. At most
					// one error is logged per car per turn.
					if (frame [key] == null) {
						Error (PVPMgrProvider.Get ().GetMgr ().mCurNetLsTurn, frameCarInfo, carInfo);
					} else if (frameCarInfo ["pos"].ToString() != carInfo ["pos"].ToString()) {
						Error (PVPMgrProvider.Get ().GetMgr ().mCurNetLsTurn, frameCarInfo, carInfo);
					} else if (frameCarInfo ["vel"].ToString() != carInfo ["vel"].ToString()) {
						Error (PVPMgrProvider.Get ().GetMgr ().mCurNetLsTurn, frameCarInfo, carInfo);
					} else if (frameCarInfo ["opTime"].ToString() != carInfo ["opTime"].ToString()) {
						Error (PVPMgrProvider.Get ().GetMgr ().mCurNetLsTurn, frameCarInfo, carInfo);
					} else {
					}
				}
			}
		}
		else 
		{
			mLogger[PVPMgrProvider.Get().GetMgr().mCurNetLsTurn.ToString()] = frame;
		}
	}

	void Error(int turn, JSONNode nowJson, JSONNode checkJson)
	{
		Debug.LogError("turn " + turn + "\ncheck frame " + checkJson.ToString() + "\nframe " +  nowJson.ToString());
	}

	public static BattleLogger GetInstance()
	{
		return sInstance;
	}

	public JSONNode GetLogger()
	{

		return mLogger;
	}

	/// <summary>
	/// Passing null checks against the log recorded so far. mLogger is then replaced with an empty
	/// object, so the baseline stays separate.
	/// </summary>
	public void StartCheck(JSONClass log = null)
	{
		if (log == null) 
		{
			mCheckLogger = mLogger;
		} 
		else 
		{
			mCheckLogger = log;
		}
		mIsChecking = true;
		mLogger = new JSONClass ();

		PVPMgrProvider.Get().GetMgr().onConfirmNetDel += OnConfirmFrame;
	}
}
