/*
 * Shows one friend's details with buttons to delete or blacklist them. Create passes a FriendInfo
 * to Init, which wires the buttons and fills in the name, glory, rank, car image, car name, car
 * attributes and car text. Init also disables the blacklist button if the friend is already
 * blacklisted. Deleting sends the friend's userId and closes the screen after any reply.
 * Blacklisting closes the screen only on a positive ret; on success the screen stays open.
 */
using UnityEngine;

using UnityEngine.UI;
using SimpleJSON;

public class UIFriendDelete : MonoBehaviour {

    private Button mButtonDelete;
    private Button mButtonReturn;
    private Button mButtonBlack;

    private FriendInfo jsFriend;
    
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public static UIFriendDelete Create(FriendInfo info)
    {
        GameObject root = UIManager.GetInstance().CreateUI("UI/UIFriendDelete");
        UIFriendDelete ui = root.GetComponent<UIFriendDelete>();
        ui.Init(info);
        return ui;
    }

    void Init(FriendInfo info)
    {
        mButtonDelete = Gow.c(gameObject).Find<Button>("Button_Delete");
        mButtonDelete.onClick.AddListener(OnButtonDelete);

        mButtonReturn = Gow.c(gameObject).Find<Button>("Button_Back");
        mButtonReturn.onClick.AddListener(OnButtonReturn);

        mButtonBlack = Gow.c(gameObject).Find<Button>("Button_Blacklist");
        mButtonBlack.onClick.AddListener(OnButtonBlack);

        Gow.c(mButtonDelete.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_delete");
        Gow.c(mButtonBlack.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_black");

        jsFriend = info;

        {
            int carId,girlType;
            Gow e = Gow.c(gameObject);
            e.Find<Text>("friendname").text = jsFriend.name;

            carId = jsFriend.carId;
            Image image = Gow.c(gameObject).Find<Image>("ImageCar");

            ImageResource.LoadCarSprite(image, carId, true, jsFriend.carMaterial);

            e.Find<Text>("glory").text = jsFriend.glory.ToString();
            e.Find<Text>("rank").text = jsFriend.rank;
            GameObject skillLivel = e.Find("skillLevel");

            CarSkinProp carSkinProp = CarManager.GetInstance().GetCarSkinProp(carId, jsFriend.carMaterial);

            JSONClass data = new JSONClass();
            Debug.LogWarning(jsFriend.carId);
            // AddCarAttr receives the car id and level as a JSON object, along with the skin
            // properties looked up for this car and material.
            data["carId"] = new JSONData(jsFriend.carId);
            data["carLevel"] = jsFriend.carLevel;
            CarAttribute.AddCarAttr(skillLivel, data, carSkinProp);
            e.Find<Text>("carName").text = jsFriend.carName;
            girlType = jsFriend.girlType;


            JSONClass skillConfig = ConfigManager.GetInstance().GetSkillConfig(girlType).AsObject;
            // The text key is built from the car id, so car 3 reads "car_immune_3".
            e.Find<Text>("carinfo").text = ConfigManager.GetInstance().GetText("car_immune_" + carId.ToString() );

            mButtonBlack.interactable = !jsFriend.isBlack;
        }


    }


    public void OnButtonReturn()
    {
        Destroy(this.gameObject);
    }

    public void OnButtonDelete()
    {
        string key = "delete_friend";
        JSONNode data = new JSONClass();
        data["friendId"] = jsFriend.userId;
        NetManager.GetInstance().Send(key, data, ShowReturn);
    }
    void ShowReturn(JSONNode data)
    {
        // Only ret 1102 gets a warning and 0 a success note; any other code shows nothing, yet the
        // screen closes in every case.
        if (data["ret"].AsInt == 1102)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_friend_1102"));
        }
        else if (data["ret"].AsInt == 0)
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
        }
        Destroy(this.gameObject);
    }

    void OnButtonBlack()
    {
        string key = "add_black";
        JSONClass data = new JSONClass();
        data["friendId"] = jsFriend.userId;
        NetManager.GetInstance().Send(key, data, BlackResult);
    }

    void BlackResult(JSONNode data)
    {
        if (data["ret"].AsInt != 0)
        {
            if (data["ret"].AsInt > 0)
            {
                // A positive ret picks its message by key, so a ret of 5 reads "net_friend_5"; a
                // negative ret leaves the screen unchanged.
                UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_friend_" + (string)data["ret"]));
                Destroy(this.gameObject);
            }
        }
        else
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            // On success the screen stays open, and the button is disabled so the same friend
            // can't be blacklisted again from it.
            mButtonBlack.interactable = false;
        }
    }
}
