/*
 * Keeps local config files in step with the server. Init loads the saved map of file name to md5
 * and stores the MonoBehaviour that runs the coroutines, so Init must come before DownloadMD5.
 * DownloadMD5 repeats the load_md5 request until ret is 0. It then walks the returned list,
 * skipping files whose md5 matches the local map and fetching the rest with load_config. Each
 * fetched file is saved and its md5 recorded, the map is saved, and only then does isFinish become
 * true. Progress goes to an optional loading view.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class DownManager
{
    private const string CONFIG_FILE_NAME = "GameConfigFile";
    /// <summary>
    /// The md5 request fills the first 0.15 of the progress bar; the file loop spreads the
    /// remaining 0.85 over the files.
    /// </summary>
    private const float START_RATE = 0.15f;
    private JSONNode mMd5List;
    private JSONNode mConfigValue;
    /// <summary>
    /// Null until Init finds a saved map or a first file is saved; it maps each file name to the
    /// md5 of its saved copy.
    /// </summary>
    private JSONNode mLocalConfigList;
    private MonoBehaviour mCoObj;
    public static DownManager sInstance;

    private bool mIsFinish;
    private int mMd5JsonsCount;
    private int mDownJson;

    public bool isFinish
    {
        get
        {
            return mIsFinish;
        }
    }

    public int md5JsonsCount
    {
        get
        {
            return mMd5JsonsCount;
        }
    }

    public static DownManager GetInstance()
    {
        if (sInstance == null)
            sInstance = new DownManager();
        return sInstance;
    }

    public void Init(MonoBehaviour coObj)
    {
        mCoObj = coObj;
        JSONNode localList = BJUtility.LoadJsonConfig(CONFIG_FILE_NAME);

        if (localList != null)
        {
            mLocalConfigList = localList;
            Debug.Log("init config list " + mLocalConfigList);
        }
    }

    private UILoadingView mLoadingView;

    public void DownloadMD5(UILoadingView loadView = null)
    {
        mLoadingView = loadView;
        mCoObj.StartCoroutine(DoDownloadMD5());
    }

    public IEnumerator DoDownloadMD5()
    {
        mIsFinish = false;

        // There is no delay or attempt limit: the loop sends again until the server answers with
        // ret 0.
        while (true)
        {
            JSONNode requestJson = new JSONClass();
            requestJson["filename"] = new JSONData("CONFIG_FILE_NAME");
            NetCommand nc = new NetCommand("load_md5",
                requestJson,
                null);
            nc.isWaitShow = false;
            nc.errorGlobalHandle = false;
            nc.isEncrypt = false;
            // Yielding the send coroutine waits for it to complete, so nc.result is set before it
            // is read.
            yield return mCoObj.StartCoroutine(NetManager.GetInstance().SendImpl(nc));

            JSONNode netResult = nc.result;

            SetLoadingRate(START_RATE, ConfigManager.GetInstance().GetText("load_config_md5"));
            if (netResult["ret"].AsInt == 0)
            {
                yield return mCoObj.StartCoroutine(DoDownloadMd5Impl(netResult));
                mIsFinish = true;
                break;
            }
        }
    }

    private IEnumerator DoDownloadMd5Impl(JSONNode netJson)
    {
        JSONArray md5Jsons = netJson["content"].AsArray;
        mMd5List = new JSONClass();

        mMd5JsonsCount = md5Jsons.Count;

        // i only advances on an md5 match or a successful fetch; a nonzero ret sends the request
        // for the same file again.
        int i = 0;
        while (i < mMd5JsonsCount)
        {
            JSONNode fileJson = md5Jsons[i];
            string name = fileJson["name"];
            string md5 = fileJson["md5"];
            mMd5List[name] = md5;

            // A matching md5 means the saved copy is current, so no request is made for that file.
            if (mLocalConfigList != null && md5 == mLocalConfigList[name])
            {
                SetLoadingRate(GetLoadRate(i, mMd5JsonsCount), ConfigManager.GetInstance().GetText("load_config_file"));
                i++;
                continue;
            }
            JSONNode requestFileJson = new JSONClass();
            requestFileJson["filename"] = new JSONData(name);
            NetCommand command = new NetCommand("load_config",
                requestFileJson,
                null);
            command.errorGlobalHandle = false;
            command.isWaitShow = false;
            command.isEncrypt = false;
            yield return mCoObj.StartCoroutine(NetManager.GetInstance().SendImpl(command));

            int retCode = command.result["ret"].AsInt;
            if (retCode != 0)
            {
                continue;
            }
            else
            {
                SetLoadingRate(GetLoadRate(i, mMd5JsonsCount), ConfigManager.GetInstance().GetText("load_config_file"));
                i++;

                // The progress rate uses the index from before the increment, so four files report
                // 0.15, 0.3625, 0.575 and 0.7875.
                DownloadConfigFile(command.result);
            }
        }

        // Saving the map here lets the next run skip every file fetched now.
        BJUtility.SaveJsonConfig(CONFIG_FILE_NAME, mLocalConfigList);
    }

    private void DownloadConfigFile(JSONNode netJson)
    {
        // The reply's content holds the file as JSON text, which is parsed before saving.
        JSONNode file = JSONNode.Parse(netJson["content"]);
        string fileName = netJson["name"];
        string md5 = netJson["md5"];
        // If saving throws, the md5 is not recorded, so that file is fetched again on the next
        // run.
        try
        {
            BJUtility.SaveJsonConfig(fileName, file);
            if (mLocalConfigList == null) mLocalConfigList = new JSONClass();
            mLocalConfigList[fileName] = new JSONData(md5);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    private float GetLoadRate(int index, int count)
    {
        // Example: index 2 of 4 gives 0.15 + 0.5 * 0.85 = 0.575.
        return START_RATE + ((float)index / (float)count) * 0.85f;
    }

    private void SetLoadingRate(float rate, string text)
    {
        if (mLoadingView == null) return;
        mLoadingView.LoadingRate(rate, text);
    }
}
