/*
 * Shows the rewards from a received mail. Awake caches the list container and a hidden item
 * template and wires the close button. Create builds the prefab, and Init has the consumable
 * manager fill the list from the reward object, then sets the localized button and header texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class UIMailReceive : MonoBehaviour
{
    GameObject mAwardList, mAwardItem;
    int mMailId;
    const string BASE_IMG_PATH = "UI/img/prop_icon/mail_";

    void Awake()
    {
        mAwardList = new Gow(gameObject).Find("List");
        mAwardItem = new Gow(gameObject).Find("Item");
        // The template stays inactive; SetRewardInfoList uses it to populate mAwardList.
        mAwardItem.SetActive(false);
        new Gow(gameObject).Find<Button>("Button_close").onClick.AddListener(Return);
    }

    void Start()
    {
        
    }

    void Update()
    {
    }

    public static UIMailReceive Create(JSONNode data)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UIMailReceive");
        UIMailReceive script = go.GetComponent<UIMailReceive>();

        script.Init(data);

        return script;
    }

    void Init(JSONNode data)
    {
        JSONClass award = data.AsObject;
        
            ConsumableManager.GetInstance().SetRewardInfoList(award, mAwardItem, mAwardList, true, 1);
        new Gow(gameObject).Find("Button_close").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("close");
        new Gow(gameObject).Find<Text>("Button_Back").text = ConfigManager.GetInstance().GetText("receive_success");

    }

    void Return() {
        Destroy(gameObject);
    }
}
