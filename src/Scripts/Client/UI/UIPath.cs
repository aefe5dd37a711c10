/*
 * Holds the asset path strings for screens, list entry prefabs, icons and animations, grouped by
 * feature. A screen path is passed to UIManager.CreateUI, as UIPropSelect.Create does with
 * PATH_PropChoose. Entries ending in "_" or "/" are prefixes rather than complete asset paths.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every member is a const, so its value is copied into each caller at compile time. After a path
/// changes, code in other assemblies that reads it must be recompiled to see the new value.
/// </summary>
public class UIPath
{
	//==================================================================
	//								资源路径
	//==================================================================
	#region 资源路径
	public const string PATH_Login = "UI/UI/UILogin";
	public const string PATH_Main = "UI/UI/UIMain";
	public const string PATH_DataInfo = "UI/UI/UIDataInfo";
	public const string PATH_Car = "UI/UI/UICarChoose";
	public const string PATH_Girl = "UI/UI/UIGirlChoose";
	public const string PATH_Rank = "UI/UIRank/UIRanking";
	public const string PATH_Shop = "UI/UIShop/ShopRoot";
	public const string PATH_ShopGem = "UI/UIShop/UIShopGem";
	public const string PATH_ShopGold = "UI/UIShop/UIShopGold";
	public const string PATH_Intensify = "UI/UI/UIIntensify";
	public const string PATH_Name = "UI/UI/UIName";
	public const string PATH_Cheat = "UI/UI/UICheat";
	public const string PATH_Set = "UI/UI/UISet";
	public const string PATH_CarFrame = "UI/CarFrame";
	public const string PATH_BuildChoose = "UI/UI/UIBuildChoose";
	public const string PATH_PropChoose = "UI/UIPropChoose/UIPropChoose";

	//扫码
	public const string PATH_InputSerial ="UI/UIScan/UIInputSerial";
	/// <summary>
	/// Screens and camera prefabs stored under UI/UIScan.
	/// </summary>
	public const string PATH_Scan ="UI/UIScan/UIScan";
	public const string PATH_ScanKey ="UI/UIScan/UIScanKey";        //看见序列号扫码
	public const string PATH_ScanCar = "UI/UIScan/UIScanCar";
	public const string PATH_ScanAward ="UI/UIScan/UIScanAward";
	public const string PATH_ScanAdd ="UI/UIScan/UIScanAdd";
	public const string PATH_CameraScan = "UI/UIScan/gameScan";
	public const string PATH_CameraScanKey = "UI/UIScan/gameScanKey";
	public const string PATH_TelInfo = "UI/UIScan/UITelInfo";

	//活动
	public const string PATH_ActivityLocaleInfo = "UI/UIActivity/UIActivityLocaleInfo";
	/// <summary>
	/// Activity screens, plus the item_activity and item_rank entry prefabs stored alongside them
	/// in UI/UIActivity.
	/// </summary>
	public const string PATH_ActivityUserInfo = "UI/UIActivity/UIActivityUserInfo";
	public const string PATH_ActivityBuildSolo = "UI/UIActivity/UIBuildSoloActivity";
	public const string PATH_ActivityMain = "UI/UIActivity/UIActivityMain";
	public const string PATH_ActivityList = "UI/UIActivity/UIActivityList";
	public const string PATH_Item_Activity = "UI/UIActivity/item_activity";
	public const string PATH_Item_Rank = "UI/UIActivity/item_rank";
	public const string PATH_ActivityInfo = "UI/UIActivity/UIActivityInfo";
	public const string PATH_ActivityOver = "UI/UIActivity/UIActivityOver";
	public const string PATH_ActivityRule = "UI/UIActivity/UIActivityRule";

	//生存循环赛
	public const string PATH_Icon_ActivityType = "UI/img/activity/type_";
	/// <summary>
	/// Boss_Hp and Boss_warning sit directly under UI/ with no screen subfolder.
	/// </summary>
	public const string PATH_Boss_Hp               = "UI/Boss_Hp";
	public const string PATH_Boss_warning         = "UI/Boss_warning";
	public const string PATH_SoloBuild = "UI/UISoloBuild/UISoloBuild";
	public const string PATH_BuildSolo = "UI/UISoloBuild/UIBuildSolo";
	public const string PATH_SoloBuilding = "UI/UISoloBuild/UISoloBuilding";
	public const string PATH_SoloOverRank = "UI/UIOver/UISoloOverRank";

	////组团PVP
	public const string PATH_TeamBuild = "UI/UITeamBuild/UITeamBuild";
	/// <summary>
	/// Team build screens live in UI/UITeamBuild, while their result screens share the UI/UIOver
	/// folder with the solo rank screen.
	/// </summary>
	public const string PATH_TeamBuilding = "UI/UITeamBuild/UITeamBuilding";
	public const string PATH_TeamAccount = "UI/UIOver/UITeamAccount";
	public const string PATH_TeamOverRank = "UI/UIOver/UITeamOverRank";
	public const string PATH_OverAward = "UI/UIOver/UITeamAward";
	public const string PATH_OverInfo = "UI/UIOver/UITeamOver";

	//战斗界面
	public const string PATH_Battle = "UI/UI/UIBattle";
	public const string PATH_BattleStop = "UI/UI/BattleStop";

	/// <summary>
	/// From here the strings mix full prefab paths with icon prefixes. The icon entries end in "_"
	/// or "/", so each names a folder or a file-name stem, not a single asset.
	/// </summary>
	public const string PATH_Item_Map = "UI/UI/UIBuild_map_item";
	public const string PATH_Item_Prop = "UI/UIPropChoose/prop_item";
	public const string PATH_Item_Gem = "UI/UIShop/gem_item";
	public const string PATH_Item_Gold = "UI/UIShop/gold_item";
	public const string PATH_Icon_ActivityRank = "UI/img/activity/rank_icon_";
	public const string PATH_Icon_Activity = "UI/img/activity/icon_";
	public const string PATH_Icon_Car ="UI/img/car/car_";
	public const string PATH_Icon_Girl = "UI/img/girl/";
	public const string PATH_Icon_Map = "UI/img/map/map_";
	public const string PATH_Icon_Combo = "UI/img/combo/tag_";
	/// <summary>
	/// PATH_Icon_Prop and PATH_Icon_Skill hold the same folder, so prop and skill icon paths built
	/// from either point into UI/img/skill/.
	/// </summary>
	public const string PATH_Icon_Prop = "UI/img/skill/";
	public const string PATH_Icon_Pvp = "UI/img/pvp/pvp_";
	public const string PATH_Icon_Skill = "UI/img/skill/";
	public const string PATH_Icon_Gem = "UI/img/shop/gem/gem_";
	public const string PATH_Icon_Gold = "UI/img/shop/gold/gold_";

	/// <summary>
	/// Unlike every other entry, this path is not under UI/.
	/// </summary>
	public const string PATH_Spine_Girl = "girlSpine/";

	public const string PATH_HttpWait = "UI/UI/httpWait";
	#endregion

}
