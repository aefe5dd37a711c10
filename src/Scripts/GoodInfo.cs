/*
 * Wraps one shop commodity record and derives the values the payment flow needs: price, award,
 * product id, shop type and the server callback URL. Everything is computed once in the
 * constructor. The constructor also reads the area URL and user id, so both must be set before a
 * GoodInfo is built.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Text;

public class GoodInfo {
	JSONNode mCommodityJson;
	UIShop mShopInstance;
	string mFee;
	string mAwardId;
	int mDiaNum;
	int mCommodityId;
	string mPid;
	ShopType mShopType;
	string mProductName;
	string mPayCallbackUrl;

	public GoodInfo(JSONNode commodityJson, UIShop instance) {
		mCommodityJson = commodityJson;
		mShopInstance = instance;
		mCommodityId = mCommodityJson["id"].AsInt;
		// award and cost arrive as JSON text inside the record and are parsed again. Only their
		// first entries are used: the award's key becomes awardId and its value the count.
		JSONNode award = JSONNode.Parse(mCommodityJson["award"]);
		JSONNode cost = JSONNode.Parse(mCommodityJson["cost"]);
		mFee = cost[0].Value;
		mDiaNum = award[0].AsInt;
		mAwardId = JSONNode.GetKey(award,0);
		mPid = mCommodityJson["for_pay_id"].Value;
		string typeStr = mCommodityJson["type"].Value;
		// Enum.Parse throws when the type string names no ShopType member.
		mShopType = (ShopType)Enum.Parse(typeof(ShopType), typeStr);

		mProductName = typeStr + ": " + mDiaNum;
		string area = NetManager.GetInstance().GetAreaUrl();
		mPayCallbackUrl = string.Format("{0}/buy_{1}?userId={2}&diaNum={3}", area, typeStr, GameData.GetInstance().userId, mDiaNum.ToString());
	}

	public UIShop UIShopInstance {
		get {
			return mShopInstance;
		}
	}

	public string fee {
		get {
			return mFee;
		}
	}

	public int CommodityId {
		get {
			return mCommodityId;
		}
	}

	public string pid {
		get {
			return mPid;
		}
	}

	public string productName {
		get {
			return mProductName;
		}
	}

	public int diaNum{
		get {
			return mDiaNum;
		}
	}

	public string awardId {
		get {
			return mAwardId;
		}
	}

	public int awardNum {
		get {
			return mDiaNum;
		}
	}

	public ShopType shopType {
		get {
			return mShopType;
		}
	}

	public string payUrl {
		get{
			return mPayCallbackUrl;
		}
	}

	public string GetPayCallbackUrl() {
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("{0}&", mPayCallbackUrl);
		sb.AppendFormat("pid={0}&", mPid);
		sb.AppendFormat("fee={0}&", mFee);
		sb.AppendFormat("cid={0}", mCommodityId);
		return sb.ToString();
	}
}
