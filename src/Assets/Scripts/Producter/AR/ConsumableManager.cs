/*
 * Keeps the player's bag in step with server replies and fills reward widgets. The private
 * constructor subscribes to net_finish, so nothing is tracked until GetInstance is first called.
 * For each reply, a cost section is reported to TDGA item purchases and then removed through
 * GameData. An award section is reported as TDGA virtual-currency rewards and then added. The
 * SetRewardInfo overloads write a count into a holder's cost text and an icon into its icon image.
 * SetRewardInfoList clones a template once for each recognised nonzero key and fills each clone
 * through SetRewardInfo.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

/// <summary>
/// 所有消耗品的管理
/// </summary>
public class ConsumableManager
{
    private const string CONSUMABLE_JSON_KEY = "balance";
    private const string CONSUMABLE_CAR_KEY = "car";

    private const string BASE_IMG_PATH = "UI/img/prop_icon/";
    private const string BASE_MAIL_IMG_PATH = "UI/img/prop_icon/mail_";

    private static ConsumableManager sInstance;

    private ConsumableManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("net_finish", OnNetFinish);
    }

    public static ConsumableManager GetInstance()
    {
        if (sInstance == null)
            sInstance = new ConsumableManager();
        return sInstance;
    }

    /// <summary>
    /// 获取到网络任务，清理网络任务中的账户
    /// </summary>
    /// <param name="netRet"></param>
    private void OnNetFinish(JSONNode netRet)
    {
        //消费账户来自网络
        if (netRet[YMKeys.costKey] != null)
        {
            // Reporting runs before the bag changes; both calls read the same cost object from the
            // reply.
            ConsumeToTalkingData(netRet);
            GameData.GetInstance().ConsumeBag(netRet[YMKeys.costKey].AsObject);
        }

        if (netRet[YMKeys.awardKey] != null)
        {
            AwardToTalkingData(netRet);
            GameData.GetInstance().AwardBag(netRet[YMKeys.awardKey].AsObject);
        }
    }

    /// <summary>
    /// 设置消耗品图片
    /// </summary>
    /// <param name="rewardJson"></param>
    /// <param name="holder"></param>

    public void SetRewardInfo(JSONClass rewardJson, GameObject holder, int positive = 1)
    {
        // Only the first key of the object is shown; any later keys are ignored.
        string key = rewardJson.GetKey(0);
        int num = rewardJson[rewardJson.GetKey(0)].AsInt;
        SetRewardInfo(key, num, holder, false, positive);

    }

    /// <summary>
    /// positive scales only the displayed number, so a count of 5 with positive -1 shows "-5".
    /// isAwardIconType switches to the icon set whose file names carry the mail_ prefix.
    /// </summary>
    public void SetRewardInfo(string propKey, int num, GameObject holder, bool isAwardIconType = false, int positive = 1)
    {
        BagType bt = BT.Get(propKey);
        // Keys that do not parse to BagType leave the holder unchanged, including its text and
        // icon.
        if (BagType.none == bt) return;

        //如果是女生，一直是1个,怕出问题
        if (BagType.girl == bt) num = 1;


        //数量
        Gow.c(holder).Find<Text>("cost").text = (num * positive).ToString();

        Sprite sp;
        // For a key k, the path is UI/img/prop_icon/k, or UI/img/prop_icon/mail_k for award icons.
        if (!isAwardIconType)
            sp = (Sprite)Resources.Load(BASE_IMG_PATH + propKey, typeof(Sprite));
        else
        {
            sp = (Sprite)Resources.Load(BASE_MAIL_IMG_PATH + propKey, typeof(Sprite));
        }

        // A missing sprite falls back to the mail_gift image in the same folder, so the icon slot
        // is never left empty after a lookup fails.
        if (sp == null) sp = (Sprite)Resources.Load(BASE_IMG_PATH + "mail_gift", typeof(Sprite));

        //图标
        Gow.c(holder).Find<Image>("icon").overrideSprite = sp;
    }

    /// <summary>
    ///  克隆物体，并赋值 预支奖励
    /// </summary>
    /// <param name="awardJson"></param>
    /// <param name="preAward"></param>
    /// <param name="holder"></param>
    public void SetRewardInfoList(JSONClass awardJson, GameObject preAward, GameObject holder, bool isAwardIconType = false, int positive = 1)
    {
        //奖励的基本信息
        for (int i = 0; i < awardJson.Count; i++)
        {
            // Keys are read in object order, and clones are created as children of holder in that
            // same order.
            string key = awardJson.GetKey(i);
            BagType bt = BT.Get(key);
            if (BagType.none == bt) continue;
            // A count of zero, including a value that is not numeric and therefore reads as 0
            // through AsInt, produces no clone.
            if (awardJson[key].AsInt == 0) continue;
            GameObject createObj = Tools.createGameObjectTr(preAward, holder);
            createObj.SetActive(true);
            //奖励的名字
            Gow.c(createObj).Find<Text>("name").text = ConfigManager.GetInstance().GetText(key);
            //图片和数量
            SetRewardInfo(key, awardJson[key].AsInt, createObj, isAwardIconType);
        }
    }

    /// <summary>
    /// Uses only the first key and the normal icon folder, with no fallback, so the result can be
    /// null.
    /// </summary>
    public Sprite GetIcon(JSONClass rewardJson)
    {
        string key = rewardJson.GetKey(0);

        Sprite sp = (Sprite)Resources.Load(BASE_IMG_PATH + key, typeof(Sprite));

        return sp;
    }

    /// <summary>
    /// 支出到统计类
    /// </summary>
    /// <param name="data"></param>
    private void ConsumeToTalkingData(JSONNode data)
    {
        JSONClass cost = data[YMKeys.costKey].AsObject;

        // AsObject yields null when cost is not a JSON object, and in that case nothing is
        // reported.
        if (cost == null) return;

        for (int i = 0; i < cost.Count; i++)
        {
            string key = cost.GetKey(i);
            int num = cost[key].AsInt;
            // The reply's state text is appended to the item name, so the same prop is reported
            // under a separate name for each state.
            string type = (string)data["state"];
            TDGAItem.OnPurchase(ConfigManager.GetInstance().GetText(key) + type, 1, num);
        }
    }

    private void AwardToTalkingData(JSONNode data)
    {
        JSONClass award = data[YMKeys.awardKey].AsObject;
        if (award == null) return;
        for (int i = 0; i < award.Count; i++)
        {
            string key = award.GetKey(i);
            int num = award[key].AsInt;
            string type = (string)data["state"];
            TDGAVirtualCurrency.OnReward(num, ConfigManager.GetInstance().GetText(key) + type);
        }
    }
}
