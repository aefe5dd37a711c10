/*
 * Checks whether the player holds enough items for a PVP or PVE reward, and applies the reward,
 * looking each item up by its key. PlayerBag maps each bag key to a handler object. CheckBag,
 * Award and SetBag each walk a JSON object of key-to-number pairs and pass each number to the
 * handler registered for that key. PropItem reads and writes plain bag counts through GameData.
 * GoldGemItem, PayFeeItem and CarGirlItem override that behaviour for currencies, fee-like values
 * and car or girl unlocks. Keys with no registered handler are skipped by all three walkers.
 */
using System.Collections.Generic;
using UnityEngine;
using ClientDebug;
using SimpleJSON;

//负责物品的数量检查，添加等功能，该Bag只用在PVP与PVE。其他模式就是在本地修改，在线状态的物品检查。
public class PlayerBag  {

    /// <summary>
    /// Handlers are keyed by BagType enum names, so JSON keys must match the member names exactly,
    /// for example "gold".
    /// </summary>
    private Dictionary<string, PropItem> mPropItemHandlerDic = new Dictionary<string, PropItem>();

    public PlayerBag()
    {


        // gold and gem share one handler type that branches on its key, while nameCard and ticket
        // use the plain GameData bag count.
        mPropItemHandlerDic[BagType.gold.ToString()] = new GoldGemItem(BagType.gold.ToString());
        mPropItemHandlerDic[BagType.gem.ToString()] = new GoldGemItem(BagType.gem.ToString());
        mPropItemHandlerDic[BagType.nameCard.ToString()] = new PropItem(BagType.nameCard.ToString());
        mPropItemHandlerDic[BagType.weekGold.ToString()] = new PayFeeItem(BagType.weekGold.ToString());
        mPropItemHandlerDic[BagType.glory.ToString()] = new PayFeeItem(BagType.glory.ToString());
        mPropItemHandlerDic[BagType.car.ToString()] = new CarGirlItem(BagType.car.ToString());
        mPropItemHandlerDic[BagType.girl.ToString()] = new CarGirlItem(BagType.girl.ToString());
        mPropItemHandlerDic[BagType.ticket.ToString()] = new PropItem(BagType.ticket.ToString());
    }

    //物品检查失败，跳出循环，物品奖励没有原子操作.比如奖励金币，金币很多，需要循环。
    //还有关联奖励，比如金币和名片的奖励，要么都存储成功，要么都不存储。
    public bool CheckBag(JSONClass propData)
    {
        bool isEnough = false;

        // Returns at the first key that is short. An empty object, or one whose keys all lack
        // handlers, returns true.
        for(int i = 0; i < propData.Count; i++)
        {
            string key = propData.GetKey(i);
            int needNum = propData[key].AsInt;

            if(mPropItemHandlerDic.ContainsKey(key))
            {
                isEnough = mPropItemHandlerDic[key].Check(needNum);
                if (!isEnough)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// positive scales every amount, so passing -1 deducts: {"gold":100} with positive -1 calls
    /// Add(-100) on the gold handler.
    /// </summary>
    public void Award(JSONClass propData, int positive = 1)
    {
        

        // A null reward does nothing.
        if (propData == null)
        {
            return;
        }

        for(int i = 0; i < propData.Count; i++)
        {
            string key = propData.GetKey(i);
            int addNum = propData[key].AsInt * positive;
            if (mPropItemHandlerDic.ContainsKey(key))
            {
                mPropItemHandlerDic[key].Add(addNum);
            }
        }

    }

	public void SetBag(JSONClass propData)
    {
        if(propData == null) {
            return;
        }
        for(int i = 0; i < propData.Count; i++) {
            string key = propData.GetKey(i);
            int setNum = propData[key].AsInt;

            if (mPropItemHandlerDic.ContainsKey(key)) {
                // Same walk as Award but with isReset true, so each handler overwrites its value
                // instead of adding to it.
                mPropItemHandlerDic[key].Add(setNum, true);
            }
        }
    }
}

/// <summary>
/// Default handler that stores a count under mPropKey in the GameData bag.
/// </summary>
public class PropItem
{

    protected string mPropKey;

    public PropItem(string key) {
        mPropKey = key;
    }

    public virtual bool Check(int needNum)
    {
        Debug.LogWarning("bag key is " + mPropKey);
        // Passes when the stored count is at least needNum; for example, holding 3 against a need
        // of 2 gives true.
        int hasBagCount = GameData.GetInstance().GetBagNum(mPropKey);
        return hasBagCount >= needNum;
    }

    public virtual void Add(int addNum, bool isReset = false)
    {
        // With isReset the count is replaced by addNum; otherwise addNum, which may be negative,
        // is added.
        if (isReset) {
            GameData.GetInstance().SetBagNum(mPropKey, addNum);
        }
        else {
            GameData.GetInstance().IncBagNum(mPropKey, addNum);
        }
        
        //更新本地存储
    }

}

public class GoldGemItem : PropItem
{

    public GoldGemItem(string key) : base(key) { mPropKey = key;}

    /// <summary>
    /// Reads the gold or gem field directly. Any other key leaves the held amount at 0, so only
    /// needNum &lt;= 0 passes.
    /// </summary>
    public override bool Check(int needNum)
    {
        int mHasPropNum = 0;
        if(mPropKey == BagType.gold.ToString()) {
            mHasPropNum = GameData.GetInstance().gold;
        } else if(mPropKey == BagType.gem.ToString()) {
            mHasPropNum = GameData.GetInstance().gem;
        }

        return mHasPropNum >= needNum;
    }

    /// <summary>
    /// isReset is passed on to GameData, which decides whether to add or overwrite.
    /// </summary>
    public override void Add(int addNum, bool isReset = false)
    {

        if (mPropKey == BagType.gold.ToString()) {
            GameData.GetInstance().AddGold(addNum, isReset);
        } else if (mPropKey == BagType.gem.ToString()) {
            GameData.GetInstance().AddGem(addNum, isReset);
        }
    }



}


public class PayFeeItem : PropItem
{
    public PayFeeItem(string key) : base(key) { mPropKey = key;}

    /// <summary>
    /// Never fails a check, so these keys cannot make CheckBag return false.
    /// </summary>
    public override bool Check(int needNum)
    {
        return true;
    }

    public override void Add(int addNum, bool isReset = false)
    {
        if (mPropKey == BagType.rmb.ToString()) {//支付相关
        } else if (mPropKey == BagType.matchCount.ToString()) {//瞬间计算
        } else if (mPropKey == BagType.glory.ToString()) {
            GameData.GetInstance().AddGlory(addNum, isReset);
        } else if (mPropKey == BagType.weekGold.ToString()) {
            // weekGold ignores isReset, so SetBag adds to it rather than overwriting it.
            GameData.GetInstance().AddWeekGold(addNum);
        }

    }

}

public class CarGirlItem : PropItem
{
    public CarGirlItem(string key) : base(key) { mPropKey = key;}

    /// <summary>
    /// Here needNum carries an item id, not a count. A girl id passes only when GirlManager has no
    /// config for it; any other key returns false.
    /// </summary>
    public override bool Check(int needNum)
    {
        if (mPropKey == BagType.girl.ToString()) {
            GirlConfig config = GirlManager.GetInstance().GetGirlConfig(needNum);
            if(config == null) {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// The amount is treated as an id, and the unlock happens only when Check(id) passes. No count
    /// is increased.
    /// </summary>
    public override void Add(int id,bool isReset = false)
    {
        if (mPropKey == BagType.girl.ToString()) {
            if (Check(id)) {

                // Builds the request GirlManager.AddGirl takes: girlType is the id and girlName is
                // the literal "name".
                JSONClass reqData = new JSONClass();
                reqData["girlType"] = new JSONData(id);
                reqData["girlName"] = "name";

                GirlManager.GetInstance().AddGirl(reqData);
            }
        }
        else if (mPropKey == BagType.car.ToString()) {
            if (Check(id)) {
                // Maps the id to a car type, then builds a CarProp from that type's config,
                // passing 1 as the second argument.
                int carTypeId = ConfigManager.GetInstance().GetCarTypeById(id);

                CarProp carProp = new CarProp(ConfigManager.GetInstance().GetCarPropConfig(carTypeId, 1));
            }
        }
    }

}
