/*
 * Shows one entry in a server list. Create clones preItem under parent, labels it with key and
 * binds its button. Choosing the entry sets the gate URL on NetManager and PlatformMetaData, then
 * calls the given refresh delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class serverItem : MonoBehaviour {
    string mUrl;
    SystemDelegate.VoidDelegate mRefresh;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public static serverItem Create(GameObject preItem, GameObject parent, string url, string key, SystemDelegate.VoidDelegate Refresh) {
        GameObject go = Tools.createGameObjectTr(preItem, parent);
        serverItem script = go.GetComponent<serverItem>();
        script.Init(url, key, Refresh);
        return script;
    }

    void Init(string url, string key, SystemDelegate.VoidDelegate Refresh) {
        // += appends, so each further Init call adds Refresh again.
        mRefresh += Refresh;
        gameObject.SetActive(true);
        mUrl = url;
        Gow.c(gameObject).Find<Text>("Text").text = key;
        Gow.c(gameObject).Find<Button>("Button").onClick.AddListener(OnChoose);
    }

    void OnChoose() {
        NetManager.GetInstance().SetGateUrl(mUrl);
        PlatformMetaData.Instance.url = mUrl;
        if (mRefresh != null)
            mRefresh();

    }
}
