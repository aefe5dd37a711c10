// The makers' test scenes: in Unity each sits in a scene of its own whose objects hold these scripts with their
// fields wired in the editor; `--scene NAME` creates those objects instead of the login screen (Launcher.Boot).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static void Create(string name)
    {
        switch (name)
        {
            case "TestBattle":
                TestBattle();
                break;
            case "TestReplay":
                TestReplay();
                break;
            default:
                throw new ArgumentException("no scene " + name + " (TestBattle, TestReplay)");
        }
    }

    // A local race against the game's fake battle server; the ready button shows once it has logged in.
    static void TestBattle()
    {
        UIManager.GetInstance().CreateUI("UI/CarFrame");
        var go = new GameObject("TestBattle");
        var test = go.AddComponent<TestBattle>();
        test.mNetworkManager = go.AddComponent<PVPVirtualNetManager>();
        test.readyBtn = Button(go, "readyBtn", test.OnBtnReady);
        test.readyBtn.SetActive(false);
        test.禁止倒计时结束游戏 = true;
    }

    // Replays the newest log uploaded to the stand-in server (TestSaveLogger's save_log), checking each turn against
    // the frame log uploaded with it; its player is the one who uploaded them.
    static void TestReplay()
    {
        UIManager.GetInstance().CreateUI("UI/CarFrame");
        var logs = new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "BattleLog"));
        var log = logs.Exists ? logs.GetFiles("battle_log_*.json", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).LastOrDefault() : null;
        if (log == null)
            throw new InvalidOperationException("no replay log uploaded under " + logs.FullName);
        var go = new GameObject("TestReplay");
        go.SetActive(false);
        go.AddComponent<PVPVirtualNetManager>();
        var replay = go.AddComponent<TestReplay>();
        replay.replayLogPath = log.FullName;
        replay.frameLogPath = log.Directory.GetFiles("battle_frame_log_*.json").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        replay.playerId = log.Directory.Name;
        go.SetActive(true);
    }

    static GameObject Button(GameObject parent, string name, UnityAction onClick)
    {
        var go = new GameObject(name, typeof(Image), typeof(Button));
        go.transform.SetParent(parent.transform);
        go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }
}
