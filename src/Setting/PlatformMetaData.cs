/*
 * Holds build and runtime settings as an asset loaded from Resources, with a default instance
 * created in memory when the asset is missing. The logging helpers check isDebugMode first, so tag
 * filtering and error tips are off outside debug mode regardless of the table. It also normalises
 * the system language to English or Chinese. It carries the bundle control data and the component
 * type names GamePlatform attaches.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class PlatformMetaData : ScriptableObject {
	public const string PLATFORM_METADATA_NAME = "PlatformMetaData";
	public const string ASSET_EXTENSION = ".asset";

	public LogType logType = LogType.Warning;
	[SerializeField]
	public int configVersion = 1;//just for read write control,ignore it
	public string version = "1";
	[SerializeField]
	public bool isInputSerial = false;
	[SerializeField]
	public bool isDebugMode = false;
	[SerializeField]
	public string iosChannelMacro = string.Empty;
	public bool isEnableLog = true;
	public bool isZipRecv = true;
	public string slbHost = "192.168.2.15";
	public int slbPort = 2234;
	public string url = "http://127.0.0.1:8000/race_car";
	[SerializeField]
	public string versionCode = "???";
	public string mVerFored = string.Empty;
	private  SystemLanguage mSysLanguage;


	[SerializeField]
	public bool isSimpleChinese = false;
	[SerializeField]
	public bool isErrorTip = false;
	public bool isStandAlone = false;
	public bool isWaitCompile = false;
	public bool isSkillEditor = false;
	
	
	[SerializeField]
	public LogEnableItem[] logEnableTable = new LogEnableItem[0];

	static PlatformMetaData instance;
	public string[] packNames;

	public SimpleJSON.JSONArray BundleControlArry =  new JSONArray();
	[HideInInspector]
	public  SystemLanguage language {
		get{
			mSysLanguage=Application.systemLanguage;

			// Any language other than the Chinese variants and English maps to English, and
			// simplified and traditional Chinese both become Chinese. Example: French gives
			// English, and ChineseTraditional gives Chinese.
			if(mSysLanguage!=SystemLanguage.ChineseSimplified
	           &&mSysLanguage!=SystemLanguage.ChineseTraditional
	           &&mSysLanguage!=SystemLanguage.Chinese
	           &&mSysLanguage!=SystemLanguage.English)
			    	return SystemLanguage.English;
			if(mSysLanguage==SystemLanguage.ChineseSimplified||mSysLanguage==SystemLanguage.ChineseTraditional)
				return SystemLanguage.Chinese;
			return mSysLanguage;
		}
	}

	public static PlatformMetaData Instance {
		get {
			if(instance == null) {
				// Resources.Load returns null when no PlatformMetaData asset exists under a
				// Resources folder. The created default then carries the field initialisers, and
				// either result is cached for later calls.
				instance = Resources.Load(PLATFORM_METADATA_NAME) as PlatformMetaData;
				if(instance == null) {
					instance = ScriptableObject.CreateInstance<PlatformMetaData>();
				}
			}
			return instance;
		}
	}

	public bool IsErrorTip() {
		if(!isDebugMode) {
			return false;
		}
		return Instance.isErrorTip;
	}

	public bool IsLogEnable(string logTag) {
		if(!isDebugMode) {
			return false;
		}
		// The first matching tag decides, and unknown tags stay disabled.
		foreach(LogEnableItem item in logEnableTable) {
			if(item.logTag == logTag) {
				return item.isEnable;
			}
		}
		return false;
	}

	public void SetBundleControlArry(JSONNode data){
		BundleControlArry = data.AsArray; 
	}
	public JSONNode GetBundleControlArry()
	{
		return BundleControlArry;
	}

	public void SetBundle(string verFored){
		mVerFored = verFored;
	}
	public string GetBundle(){
		return mVerFored;
	}

	public string GetLanguageWord() {
		if (language == SystemLanguage.English) {
			return "En";
		}
		else if (language == SystemLanguage.Chinese) {
			// Chinese selects no suffix.
			return string.Empty;
		}
		return string.Empty;
	}
}

[System.Serializable]
public class LogEnableItem {
	public string logTag;
	public bool isEnable;
}
