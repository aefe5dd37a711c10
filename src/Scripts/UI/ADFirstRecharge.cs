/*
 * First-recharge advert popup that hides the CarFrame while it is open and shows it again once
 * destroyed. Both back buttons simply close it. The recharge button opens the gem shop and then
 * closes the popup.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ADFirstRecharge : MonoBehaviour
{
    /// <summary>
    /// Paired with OnDestroy: hiding here and showing there keeps CarFrame hidden for exactly the
    /// popup's lifetime. Both methods check for a null instance first.
    /// </summary>
    void Awake()
    {
        if (CarFrame.GetInstance() != null)
        {
            CarFrame.GetInstance().Show(false);
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        if (CarFrame.GetInstance() != null)
        {
            CarFrame.GetInstance().Show(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    //入口
    public static ADFirstRecharge Create()
    {
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/ADFirstRecharge");
        ADFirstRecharge pIn = goTmp.GetComponent<ADFirstRecharge>();
        pIn.Init();
        return pIn;
    }

    void Init()
    {

        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        Gow.c(gameObject).Find<Button>("Back").onClick.AddListener(ButtonBack);
        Gow.c(gameObject).Find<Button>("Button_Recharge").onClick.AddListener(ButtonRecharge);
    }

    void ButtonBack()
    {
        Destroy(gameObject);
    }

    void ButtonRecharge()
    {
        // The shop opens first, then this popup is destroyed, and its OnDestroy shows CarFrame
        // again.
        UIShop.CreateShop(ShopType.gem);
        Destroy(gameObject);
    }
}
