/*
 * Holds one player slot in a face-to-face room: Init fills it from a player's JSON and shows it,
 * Remove clears and hides it, and the getters let the room check occupancy, readiness and user id.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIFaceToFacePlayer : MonoBehaviour
{
    public Text mName;

    Image mCar;

    GameObject mReadyObj;

    JSONNode mJson;
    public JSONNode json
    {
        get
        {
            return mJson;
        }
        set
        {
            mJson = value;
        }
    }

    bool mHavePlayer;
    bool mIsReady;

    int mUserId;
    void Awake()
    {
        mName = Gow.c(gameObject).Find<Text>("name");
        mCar = Gow.c(gameObject).Find<Image>("car");
        // The delbg child serves as the ready marker that Init switches on or off.
        mReadyObj = Gow.c(gameObject).Find("delbg");

    }

    public void Init(JSONNode data,bool isReady)
    {
        mIsReady = isReady;
        // User states 4, 3 and -1 turn the ready marker on whatever isReady says.
        if (data["userState"].AsInt == 4 || data["userState"].AsInt == 3 || data["userState"].AsInt == -1)
        {
            mIsReady = true;
        }
        gameObject.SetActive(true);
        mJson = data;
        mHavePlayer = true;
        mUserId = data["userId"].AsInt;
        mName.text = (string)data["userName"];
        ImageResource.LoadCarSprite(mCar, data["carId"].AsInt, true, data["carMaterial"].AsInt);
        mReadyObj.SetActive(mIsReady);
    }

    public void Remove()
    {
        mJson = null;
        mHavePlayer = false;
        gameObject.SetActive(false);
    }

    public bool HavePlayer()
    {
        return mHavePlayer;
    }

    public bool IsReady()
    {
        return mIsReady;
    }
    public int GetUserId()
    {
        return mUserId;
    }
}
