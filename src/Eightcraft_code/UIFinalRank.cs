/*
 * Shows the final rankings round by round: creating the panel sends a "final_game_rank" request
 * and GetFinalGameRank lays the reply out over the prefab's round panels. It first fills mPlayers
 * from the reply's players object, then handles the rounds 8to4, 4to2, 2to1 and 4to3 in that
 * order, skipping any that are absent, and hands each to SetFinal, SetOne or SetThree. Every round
 * entry is an array of player id, state and score, and SetPlayer turns one entry into a slot's
 * name, win or lose badge, mask and score.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIFinalRank : MonoBehaviour
{
    /// <summary>
    /// The panel appears at once but is only filled when the rank reply arrives, because InitUI
    /// sends the request.
    /// </summary>
    public static UIFinalRank Create() {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftPK");
        UIFinalRank item = obj.GetComponent<UIFinalRank>();
        item.InitUI();

        return item;
    }

    void InitUI() {
        Gow.c (gameObject).Find <Button>("Button_Guess").onClick.AddListener(ButtonGuess);
        Gow.c (gameObject).Find<Button>("Button_back").onClick.AddListener(BackButton);

        SendFinalGameRank();
    }

    #region player
    /// <summary>
    /// Keys 1..N come from the loop in GetFinalGameRank, which reads the players object by the
    /// strings "1" to "N"; every name and car lookup goes through here by player id.
    /// </summary>
    private Dictionary<int, JSONNode> mPlayers = new Dictionary<int, JSONNode>();

    void SetPlayer(JSONArray jsonArray, GameObject obj) {
        int playerId = jsonArray[0].AsInt;
        int state = jsonArray[1].AsInt;
        Gow.c(obj).Find<Text>("name").text = (string)mPlayers[playerId]["userName"];

        GameObject zhezhao = Gow.c(obj).Find("zhezhao");
        GameObject score = Gow.c(obj).Find("Fraction");
        score.SetActive(true);
        // A state of -1 or less hides the mask and score and, where the slot has them, shows the
        // moving-player animation with the name and the player's car; the badges are left as they
        // were.
        if (state <= -1) {
            zhezhao.SetActive(false);
            score.SetActive(false);
			if (Gow.c (obj).Find ("EWUIani_playermove") != null) {
				GameObject move = Gow.c (obj).Find ("EWUIani_playermove");
				move.SetActive (true);
				Gow.c (move).Find<Text> ("name").text = (string)mPlayers [playerId] ["userName"];
			}
			if (Gow.c (obj).Find<Image> ("car") != null) {
				SetCar (obj, playerId);
			}
            return;
        }
        // State 0 dims the slot with the mask and shows the lose badge, and any positive state
        // shows the win badge; both put the entry's third element, the score, in that badge's num
        // text.
        if (state == 0) {
            zhezhao.SetActive(true);
            Gow.c(obj).Find("win").SetActive(false);
            Gow.c(obj).Find("lose").SetActive(true);
            SetPoint(jsonArray[2].AsInt, Gow.c(obj).Find("lose"));
        } else {
            zhezhao.SetActive(false);
            Gow.c(obj).Find("win").SetActive(true);
            Gow.c(obj).Find("lose").SetActive(false);
            SetPoint(jsonArray[2].AsInt, Gow.c(obj).Find("win"));
        }
    }
	private void SetCar(GameObject obj, int playerId){
		Image car = Gow.c(obj).Find<Image>("car");
		car.gameObject.SetActive(true);
		ImageResource.LoadCarSprite(car, mPlayers[playerId]["carId"].AsInt, true, mPlayers[playerId]["carMaterial"].AsInt);	
	}
    void SetPoint(int posint, GameObject obj) {
        Gow.c(obj).Find<Text>("num").text = posint.ToString();
    }
    #endregion

    #region win line
    /// <summary>
    /// State 1 shows this line with child "1", state 2 shows it with child "2", state 0 hides it,
    /// and any other state leaves it unchanged; either child may be missing.
    /// </summary>
    void SetWinLine(JSONArray jsonArray, GameObject obj) {
        int state = jsonArray[1].AsInt;
        GameObject winImg1 = Gow.c(obj).Find("1");
        GameObject winImg2 = Gow.c(obj).Find("2");
        if (state == 1) {
            obj.SetActive(true);
            if (winImg1 != null) {
                winImg1.SetActive(true);
            }
            if (winImg2 != null) {
                winImg2.SetActive(false);
            }
        } else if (state == 0) {
            obj.SetActive(false);
        } else if (state == 2) {
            obj.SetActive(true);
            if (winImg1 != null) {
                winImg1.SetActive(false);
            }
            if (winImg2 != null) {
                winImg2.SetActive(true);
            }
        }
    }
    #endregion

    #region setFinal
    void SetFinal(JSONArray jsonArray, GameObject obj) {
        GameObject winLine = Gow.c(obj).Find("winline");
        // Entry i fills slot P{i+1} and win line p{i+1}, so the first entry goes to P1 and p1.
        for (int i = 0 ; i < jsonArray.Count ; i++) {
            int t = i + 1;
            SetPlayer(jsonArray[i].AsArray, Gow.c(obj).Find("P" + t));
            SetWinLine(jsonArray[i].AsArray, Gow.c(winLine).Find("p" + t));
        }
    }
    #endregion

    #region setOne
    /// <summary>
    /// A single entry is drawn with its score hidden. With two entries, equal states mean no winner
    /// yet, so the PK animation starts and both scores stay hidden; different states show the
    /// scores.
    /// </summary>
    void SetOne(JSONArray array, GameObject obj) {
        if (array.Count == 1) {
            int i = 0;
            SetPlayerOne(i, array[i].AsArray, false, obj);
        } else {
            JSONArray arrayData1 = array[0].AsArray;
            JSONArray arrayData2 = array[1].AsArray;

            bool matchOver = true;
            if (arrayData1[1].AsInt == arrayData2[1].AsInt) {
                matchOver = false;
                SetPKCar2to1(arrayData1, arrayData2);
            }
            for (int i = 0 ; i < array.Count ; i++) {
                JSONArray arrayData = array[i].AsArray;
                SetPlayerOne(i, arrayData, matchOver, obj);
            }
        }
    }

    /// <summary>
    /// Runs SetPlayer and then overrides its result: the mask is always hidden, the score follows
    /// matchOver and only state 1 gets the win badge, so state 0 or -1 shows lose.
    /// </summary>
    void SetPlayerOne(int i, JSONArray arrayData, bool matchOver, GameObject obj) {
        int t = i + 1;
        GameObject playerObj = Gow.c(obj).Find("P" + t);
        SetPlayer(arrayData, playerObj);
        bool isWin = arrayData[1].AsInt == 1 ? true : false;
        Gow.c(playerObj).Find("Fraction").SetActive(matchOver);
        GameObject lose = Gow.c(playerObj).Find("lose");
        GameObject win = Gow.c(playerObj).Find("win");
        lose.SetActive(!isWin);
        win.SetActive(isWin);
        Gow.c(playerObj).Find("zhezhao").SetActive(false);
    }

    void SetPKCar2to1(JSONArray arrayData1, JSONArray arrayData2) {
        GameObject pkObj = Gow.c(gameObject).Find("UIani_PKcar2to1");
        pkObj.SetActive(true);
        GameObject car1 = Gow.c(gameObject).Find("car1");
        Gow.c(car1).Find<Text>("name").text = (string)mPlayers[arrayData1[0].AsInt]["userName"];
        GameObject car2 = Gow.c(gameObject).Find("car2");
        Gow.c(car2).Find<Text>("name").text = (string)mPlayers[arrayData2[0].AsInt]["userName"];
    }
    #endregion

    /// <summary>
    /// Marks the 4to3 winner (the first of the first two entries with state 1) in its slot on the
    /// 4to2 panel: its state is set to "1" before SetPlayer so it draws as a win, then win child
    /// "2" replaces child "1" and shows the score. With no winner, playerId stays -1 and no slot
    /// matches unless an entry has id -1.
    /// </summary>
    void SetThree(JSONArray array, GameObject obj, JSONArray jsonArray) {
        JSONArray arrayData1 = array[0].AsArray;
        JSONArray arrayData2 = array[1].AsArray;
        int playerId = -1;
        if (arrayData1[1].AsInt == 1) {
            playerId = arrayData1[0].AsInt;
        } else if (arrayData2[1].AsInt == 1) {
            playerId = arrayData2[0].AsInt;
        }

        for (int i = 0 ; i < jsonArray.Count ; i++) {
            JSONArray arrayData = jsonArray[i].AsArray;
            int id = arrayData[0].AsInt;
            int t = i + 1;
            if (id == playerId) {
                GameObject playerObj = Gow.c(obj).Find("P" + t);
                JSONArray arrayDataT = jsonArray[i].AsArray;
                arrayDataT[1] = 1.ToString();
                SetPlayer(arrayDataT, playerObj);
                GameObject win = Gow.c(playerObj).Find("win");
                Gow.c (win).Find ("1").SetActive (false);
                GameObject winImg2 = Gow.c (win).Find("2");
                winImg2.SetActive (true);
                Gow.c(winImg2).Find<Text>("num").text = arrayDataT[2];
            }
        }
    }

    #region frank
    public void SendFinalGameRank() {
        string cmd = "final_game_rank";
        JSONNode sendInfo = new JSONClass();
        NetManager.GetInstance().Send(cmd, sendInfo, GetFinalGameRank);
    }

    private void GetFinalGameRank(JSONNode jsonData) {
        JSONNode rankData = jsonData["rankData"];

        JSONClass players = rankData["players"].AsObject;
        for (int i = 0 ; i < players.Count ; i++) {
            int t = i + 1;
            mPlayers[t] = players[t.ToString()];
        }
        // 4to3 comes after 4to2 so SetThree's win marking lands on top of the 4to2 panel already
        // drawn.
        string[] group = new string[] { "8to4", "4to2", "2to1", "4to3" };

        foreach (string s in group) {
            if (rankData[s] != null) {
                if (s == "4to3") {
                    SetThree(rankData[s].AsArray, Gow.c(gameObject).Find("4to2"), rankData["4to2"].AsArray);
                }else if (s == "2to1") {
                    SetOne(rankData[s].AsArray, Gow.c(gameObject).Find(s));
                } else {
                    SetFinal(rankData[s].AsArray, Gow.c(gameObject).Find(s));
                }
            }
        }
    }
    #endregion

    private void BackButton()
    {
        Destroy(gameObject);
    }

    private void ButtonGuess() {
        UIEightcraftSupport.Create();
    }
}
