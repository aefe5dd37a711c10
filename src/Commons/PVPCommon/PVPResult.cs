/*
 * Tracks finish order for a PVP match and produces the result reports. The first car passed to
 * Ranking while the manager is running clears the list, starts a countdown and switches the
 * manager into ranking; later cars are added while ranking lasts. UpdateRanking ends ranking once
 * the countdown passes, unless the rule forbids it, or once every car is ranked. FinishRank then
 * finishes the game, adds the remaining rank players and sends the ranks. ExitGamePlayer reports
 * each leaver once, straight away.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;


public class PVPResult {
	/// <summary>
	/// The countdown length in milliseconds, compared with times on the same scale.
	/// </summary>
	private float mCD;
	private long	mStartCDTime;
	private long mCurTime;

	List<CarInfo> mCarRanks = new List<CarInfo>();
	private List<string> mEliminationList = new List<string>();
	private JSONNode mSettlementJson;

	public PVPResult() {
		PVPGameType gameType = PVPMgrProvider.Get().GetMgr().gameType;
		// The settlement rule is chosen by game type once, at construction.
		mSettlementJson = ConfigManager.GetInstance().GetSettlementRule((int)gameType);
	}
		
	public void Ranking(CarInfo carInfo, long startTime) {
		if (PVPMgrProvider.Get().GetMgr().IsRun()) {
			mCarRanks.Clear();
			mStartCDTime = startTime;
			mCurTime = startTime;

			mCD = ConfigManager.GetInstance().waitRankingCD;
			AddFinishCar(carInfo);
			PVPMgrProvider.Get().GetMgr().StartRanking();
			Debug.LogWarning("pass the finish line ");
		}else if (PVPMgrProvider.Get().GetMgr().IsRanking()) {
			AddFinishCar(carInfo);
		}else {
			Debug.LogWarning("warning has rank ");
		}
	}

	public void UpdateRanking(long curTime) {
		PVPManager manager = PVPMgrProvider.Get().GetMgr();
		mCurTime = curTime;
		if (!manager.IsRanking())
			return;

		if(!manager.GetPvpRule().IsForbidCountDown())
		{
			// Example: a start of 10000 and a CD of 15000 end ranking at any curTime above 25000.
			if (curTime > (mStartCDTime + mCD)) {
				FinishRank();
				return;
			}
		}

		// Compares the number of ranked cars with the number of all cars held by the frame
		// handler.
		if (mCarRanks.Count >= manager.GetFrameHandler().GetCarInfos().Count) {
			FinishRank();
			return;
		}
	}

	public void AddFinishCar(CarInfo finishCar) {
		// Cars are matched by player id, so a car keeps the finishTime from its first add.
		if (!IsFoundCar(finishCar)) {
			finishCar.finishTime = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
			mCarRanks.Add(finishCar);
			// Sorted by earlier finishTime first; ties go to the car with the greater
			// runningDistance, so cars added together in FinishRank are ordered by distance.
			mCarRanks.Sort(
				delegate(CarInfo x, CarInfo y) {
					if (x.finishTime < y.finishTime) {
						return -1;
					}else if (x.finishTime > y.finishTime) {
						return 1;
					}else {
						if(x.runningDistance > y.runningDistance) {
							return -1;
						} else if(x.runningDistance < y.runningDistance) {
							return 1;
						} else {
							return 0;
						}
					}
				}
			);
		}
	}

	public List<CarInfo> GetCarRanks() {
		return mCarRanks;
	}

	public long CountDownTime() {
		long countDown = (long)(mStartCDTime + mCD) - mCurTime;
		// Example: a start of 10000, a CD of 15000 and a current time of 12500 leave 12500 ms,
		// returned as 12; a countdown that has passed returns 0.
		return countDown > 0 ? countDown / 1000 : 0;
	}

	private bool IsFoundCar(CarInfo addCar) {
		foreach (var carInfo in mCarRanks) {
			if(carInfo.GetPlayerId() == addCar.GetPlayerId()) {
				return true;
			}
		}
		return false;
	}
		
	private int GetEliminationRank(string playerId) {
		if (mEliminationList.Contains (playerId)) {
			int index =	mEliminationList.IndexOf (playerId);
			// Leavers are numbered down from the rank player count in exit order: with 5 players
			// the first leaver gets 5 and the second 4. Players who did not leave get 0.
			return PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers().Count - index;
		} else {
			return 0;
		}
	}
		
	public void FinishRank() {
		// The game is finished before the rank players still missing are added, each stamped with
		// the current turn time.
		PVPMgrProvider.Get().GetMgr().FinishGame();
		var exitPlayers = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers();
		foreach (var player in exitPlayers) {
			AddFinishCar(player);
		}

		JSONClass itemJson = new JSONClass();
		itemJson["ranks"] = BuildRanks();
		PVPMgrProvider.Get().GetMgr().Send("PVP.ReportResult", itemJson);
	}

	public void ExitGamePlayer(string playerId) {
		// Each player is reported at most once, however often they exit.
		if(!mEliminationList.Contains(playerId)) {
			mEliminationList.Add(playerId);
			var json = BuildItem(playerId);
			int currentCount = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers().Count;
			PVPMgrProvider.Get().GetMgr().Send("PVP.ReportExitData", json);
		}
	}

	private JSONNode BuildRanks() {
		PVPManager mgr = PVPMgrProvider.Get().GetMgr ();
		int distanceUnitPoint = mgr.GetPvpRule().GetDistanceUnitPoint();
		int divisor = mgr.GetPvpRule().GetPointToGoldDivisor();
		float startLine = mgr.GetMapManager().GetStartLine();
		float finishLine = mgr.GetMapManager().GetFinishLine();

		JSONArray itemJsonArray = new JSONArray();
		// The array follows the sorted mCarRanks order, but each item's rank comes from the frame
		// handler.
		foreach (var item in mCarRanks) {
			itemJsonArray.Add(BuildItem(item.GetPlayerId()));
		}
		return itemJsonArray;
	}

	private JSONNode BuildItem(string playerId) {
		PVPManager mgr = PVPMgrProvider.Get().GetMgr ();
		int distanceUnitPoint = mgr.GetPvpRule().GetDistanceUnitPoint();
		int divisor = mgr.GetPvpRule().GetPointToGoldDivisor();
		float startLine = mgr.GetMapManager().GetStartLine();
		float finishLine = mgr.GetMapManager().GetFinishLine();

		CarInfo carInfo = mgr.GetFrameHandler().GetCarInfo(playerId);
		int rank = mgr.GetFrameHandler().GetRank(playerId);

		float goldMultiple = carInfo.goldRate;
		// Looked up by the rank as a string; a rank with no entry gives a ratio of 0.
		float settlementRatio = mSettlementJson[rank.ToString()].AsFloat;
		float distance = carInfo.runningDistance;
		int gamePoint = CalGameUtil.CalGamePoint(distance, distanceUnitPoint, carInfo.point, settlementRatio);
		int gameGold = CalGameUtil.CalGameGold(carInfo.gold, goldMultiple, gamePoint, divisor);
		JSONNode destroyJSon = carInfo.GetDestroyRecord();
		// The exit time is used when it is positive; otherwise the finish time is used.
		long time = carInfo.exitGameTime > 0 ? carInfo.exitGameTime : carInfo.finishTime;
		int isFinish = (carInfo.isFinishLine || carInfo.isExitGame) ? 1 : 0;
		// The HP percentage is truncated: 37 of 120 gives 30.83, reported as 30.
		float hpRate = (float)carInfo.hp / (float)carInfo.hpMax * 100.0f;
		int tempRate = (int)hpRate;
		JSONNode itemJson = new JSONClass();
		itemJson["initGold"] =  new JSONData(carInfo.gold);
		itemJson["gold"] = new JSONData(gameGold);
		itemJson["allPoint"] = new JSONData(gamePoint);
		itemJson["pos"] = JsonUtility.GetVecJson(carInfo.position);
		itemJson["userId"] = new JSONData(carInfo.GetPlayerId());
		itemJson["userName"] =	carInfo.GetPlayerName();
		itemJson["real"] = new JSONData(carInfo.isReal ? 1 : 0);
		itemJson["point"] = new JSONData(carInfo.point);
		itemJson["distance"] = new JSONData(distance);
		itemJson["robot"] = new JSONData(carInfo.isRobot ? 1 : 0);
		itemJson["destroyObstacle"] = destroyJSon;
		itemJson["time"] = new JSONData(time);
		itemJson["isFinish"] = new JSONData(isFinish);
		itemJson["rank"] = new JSONData(rank);
		itemJson["deadTime"] = new JSONData(carInfo.deadTime);
		itemJson["deadCount"] = new JSONData(carInfo.deadCount);
		itemJson["collideObstacleCount"] = new JSONData(carInfo.collideObstacleCount);
		itemJson["singleCircleTime"] = new JSONData(carInfo.singleCircleTime);
		itemJson["eliminationRank"] = new JSONData(GetEliminationRank (playerId));
		itemJson["hp"] = new JSONData(tempRate);
		return itemJson;
	}
}
