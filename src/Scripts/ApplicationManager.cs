/*
 * Keeps a per-install identifier and reports Unity errors to the server. Init loads the identifier
 * from the AppData JSON file, and falls back to the device id and saves it when the file or value
 * is missing or blank. It also registers the debug or release log callback. Both callbacks funnel
 * into errorLog, which collapses repeated messages into a count and posts reports through
 * SendErrorLog as error_add commands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.IO;

public class ApplicationManager : MonoBehaviour {
    const string CONFIG_PATH = "AppData";
	string lastErrorString_;
	int errorTime_;
	const int LOG_TYPE_CLIENT_ERROR = 911;
	static ApplicationManager instance_;
    string uniqueId_;

	void Awake() {
		StartCoroutine(Init());
		instance_ = this;
	}

	public IEnumerator Init() {
        // Yielding defers the rest of Init to a later frame, so GetUniqueId returns null until
        // then; Awake assigns instance_ only after this first yield returns control.
        yield return 2;
		if(PlatformMetaData.Instance.isDebugMode) {
			Application.RegisterLogCallback(DevelopLog);
		}
		else {
			Application.RegisterLogCallback(HandleLog);
		}

        JSONNode configJson = BJUtility.ReadJsonFromFile(CONFIG_PATH);
        if (configJson == null) {
            uniqueId_ = PlatformUtility.GetDeviceId();
            Save();
        } else {
            uniqueId_ = configJson["uniqueId"].Value;
            if(uniqueId_ == null || String.IsNullOrEmpty(uniqueId_.Trim())) {
                uniqueId_ = PlatformUtility.GetDeviceId();
                Save();
            }
        }
	}

	public static ApplicationManager GetInstance() {
		return instance_;
	}

	public string GetUniqueId() {
		return uniqueId_;
	}

    public void Save() {
        BJUtility.WriteJsonToFile(new JSONClass{["uniqueId"] = uniqueId_}, CONFIG_PATH);
    }
		
	public void DevelopLog(string logString, string stackTrace, LogType type) {
		// Debug mode also shows a warning popup for errors, exceptions and messages starting with
		// [911], but only when a UI manager exists.
		if(type == LogType.Error || type == LogType.Exception || logString.StartsWith("[911]")) {
			string errorString = "LogString:" + logString;
			errorString += "\nStackTrace:" + stackTrace;
			if(UIManager.GetInstance() != null) {
				UIPopupWarn.Create(errorString, null);
			}
			errorLog(logString, stackTrace, type);
		}
	}

	public void HandleLog(string logString, string stackTrace, LogType type) {
		errorLog(logString, stackTrace, type);
	}

	void errorLog(string logString, string stackTrace, LogType type) {
		if(type == LogType.Error || type == LogType.Exception) {
			JSONNode logContent = new JSONClass();
			// Repeats of the previous message only bump the counter, and nothing is sent until a
			// different message arrives. Example: the same error logged 15 times sends its first
			// copy at once. When a new error follows, it sends '15_' plus the old message with the
			// new stack trace, then the new message itself.
			if(lastErrorString_ == logString) {
				errorTime_ ++;
			}
			else {
				if(lastErrorString_ != null && errorTime_ > 10) {
					logContent["logString"] = errorTime_ + "_" + lastErrorString_;
					logContent["stackTrace"] = stackTrace;
					logContent["logType"] = new JSONData((int)type);
					SendErrorLog(logContent, LOG_TYPE_CLIENT_ERROR);
				}
				logContent["logString"] = logString;
				logContent["stackTrace"] = stackTrace;
				logContent["logType"] = new JSONData((int)type);
				SendErrorLog(logContent, LOG_TYPE_CLIENT_ERROR);
				lastErrorString_ = logString;
				errorTime_ = 1;
			}
		}
	}

	public void SendErrorLog(JSONNode jsonData, int logType) {
		JSONNode postData = new JSONClass();
		postData["userId"] = GameData.GetInstance().userId;
		postData["accountId"] = GameData.GetInstance().accountId;
		postData["areaId"] = NetManager.GetInstance().GetAreaUrl();
		postData["content"] = jsonData.ToString();
		postData["device"] = SystemInfo.deviceModel;
		NetCommand netCmd = new NetCommand();
		netCmd.serverType = NetCommand.sServerGate;
		netCmd.node = "error_add";
		netCmd.data = postData;
		netCmd.errorGlobalHandle = false;
		netCmd.finishCallback = SendErrorLogSuccess;
		NetManager.GetInstance().Send(netCmd);
	}

	void SendErrorLogSuccess(JSONNode jsonData) {
	}

	public void UnLoadResourceGC() {
		StartCoroutine(UnLoadAndGCIEnum());
	}

	IEnumerator UnLoadAndGCIEnum() {
		yield return 1;
		// Waits for unused assets to finish unloading before forcing a managed collection.
		yield return Resources.UnloadUnusedAssets();
		yield return 1;
		GC.Collect();
	}
}
