/*
 * Header showing the player's gem and gold totals from GameData, kept current by listening for
 * "game_data_change" from Start until OnDestroy removes the listener; its buttons open the shop on
 * the gem or gold tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIDataInfo : MonoBehaviour
{
    public Text textGem;
    public Text textGold;

    void Start()
    {
        textGem.text = GameData.GetInstance().gem.ToString();
        textGold.text = GameData.GetInstance().gold.ToString();
        Gow.c (gameObject).Find<Button > ("Button_Gem").onClick.AddListener(Button_Gem);

        Gow.c (gameObject).Find<Button > ("Button_Gold").onClick.AddListener(Button_Gold);
        // The gem object is hidden when the bundle check for "gemButton" returns true and shown
        // otherwise.
        Gow.c (gameObject).Find ("gem").SetActive (BundleManager.CheckCtrlBundle("gemButton") ? false:true );
        EventNotificationCenter.GetInstance ().AddListener("game_data_change", Refresh);
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance ().RemoveListener ("game_data_change", Refresh);
    }

    void Refresh()
    {
        textGem.text = GameData.GetInstance().gem.ToString();
        textGold.text = GameData.GetInstance().gold.ToString();
    }

    public void Button_Gem()
    {
        UIShop.CreateShop(ShopType.gem);
    }

    public void Button_Gold()
    {
        UIShop.CreateShop(ShopType.gold);
    }

}
