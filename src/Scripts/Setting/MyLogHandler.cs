/*
 * Filters log output by tag. Formatted messages pass to Unity's current logger handler only when
 * PlatformMetaData enables that tag in debug mode, while exceptions are always forwarded.
 */
using UnityEngine;
using System;

public class MyLogHandler : ILogHandler {
	string mLogTag;

	public MyLogHandler(string logTag) {
		mLogTag = logTag;
	}
	
	public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) {
		if(!PlatformMetaData.Instance.IsLogEnable(mLogTag)) {
			return ;
		}
		Debug.unityLogger.logHandler.LogFormat(logType, context, format, args);
	}
	
	public void LogException(Exception exception, UnityEngine.Object context) {
		Debug.unityLogger.LogException(exception, context);
	}
}
