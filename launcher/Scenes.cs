// The makers' test scenes: in Unity each sits in a scene of its own whose objects hold these scripts with their
// fields wired in the editor; `--scene NAME` creates those objects instead of the login screen (Launcher.Boot).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
            case "SkillEditor":
                SkillEditor();
                break;
            case "SkillEffect":
                SkillEffect();
                break;
            case "TestBattleWithNet":
                TestBattleWithNet(0);
                break;
            case "PVPStressTesting":
                TestBattleWithNet(3);
                break;
            case "Test":
                Test();
                break;
            case "GameLogicTest":
                GameLogicTest();
                break;
            default:
                throw new ArgumentException("no scene " + name + " (TestBattle, TestReplay, TestBattleWithNet, PVPStressTesting, Test, GameLogicTest, SkillEditor, SkillEffect)");
        }
    }

    // A local race against the game's fake battle server; the ready button shows once it has logged in. The race's
    // end waits for every car (禁止倒计时结束游戏), as the story races do.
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

    // This machine's battle server: the stand-in game server's, on its HTTP port + 1 (its login answer's battlePort).
    static int BattlePort()
    {
        return new Uri(PlatformMetaData.Instance.url).Port + 1;
    }

    // A race against the battle server (TestBattleWithNet's mPort, wired to this machine's), with so many more
    // connections of the stress test beside it: PVPStressTesting's Init, which nothing calls, is called when the delay
    // check closes its connection, so that its connections open with the race's (checking their delay) and close with it.
    static void TestBattleWithNet(int stressCount)
    {
        UIManager.GetInstance().CreateUI("UI/CarFrame");
        var go = new GameObject("TestBattleWithNet");
        var test = go.AddComponent<TestBattleWithNet>();
        typeof(TestBattleWithNet).GetField("mPort", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(test, BattlePort());
        test.readyBtn = Button(go, "readyBtn", test.OnBtnReady);
        test.readyBtn.SetActive(false);
        test.禁止倒计时结束游戏 = true;
        if (stressCount > 0)
        {
            test.stressTesting = go.AddComponent<PVPStressTesting>();
            test.stressTesting.connectCount = stressCount;
            UnityEngine.Object.FindObjectOfType<PVPNetWorkManager>().disConnectSocketDel = test.stressTesting.Init;
        }
    }

    // The battle socket's smoke test, connected to this machine's battle server at the start: its buttons send
    // platform.guest and room.enter, its texts show the answers.
    static void Test()
    {
        var net = UnityEngine.Object.FindObjectOfType<PVPNetWorkManager>();
        net.port = BattlePort();
        net.StartCoroutine(net.Connect());
        var go = new GameObject("Test");
        go.SetActive(false);
        var test = go.AddComponent<Test>();
        foreach (var text in new[] { "mUsrID", "mRoomID" })
            typeof(Test).GetField(text, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(test, Child(go, text, typeof(Text)).GetComponent<Text>());
        Button(go, "Button_Login", test.OnClicklogin);
        Button(go, "Button_Enter", test.OnclickEnterRoom);
        go.SetActive(true);
    }

    // The load test: the operator's testers of users.json (2 to 10) log in and match for the online activity (id 2,
    // ServerData.json), then each connects to its race on the battle server and says it is ready.
    static void GameLogicTest()
    {
        new GameObject("GameLogicTest", typeof(GameLogicTest)).GetComponent<GameLogicTest>().actId = 2;
    }

    // A skill of the skill table (its id typed in skillId) played by my car on the cars ahead (isMe on) or by one
    // of them on mine; the cars ahead drive on.
    static void SkillEditor()
    {
        var go = new GameObject("SkillEditor");
        go.SetActive(false);
        var editor = go.AddComponent<SkillEditorManager>();
        editor.mSkillInput = Child(go, "skillId", typeof(InputField)).GetComponent<InputField>();
        editor.mIsMeToggle = Child(go, "isMe", typeof(Toggle)).GetComponent<Toggle>();
        editor.mIsMeToggle.isOn = true;
        editor.mStartBtn = Button(go, "Button_Start", null).GetComponent<Button>();
        editor.mFinishBtn = Button(go, "Button_Finish", null).GetComponent<Button>();
        editor.goldFlySpeed = 50;
        var player = Tools.createGameObjectTr("Car/player", new GameObject("myCar"));
        player.name = "Player";
        var enemys = new GameObject("enemys");
        for (int i = 0; i < 3; i++)
        {
            var car = Tools.createGameObjectTr("Car/car_1001", enemys);
            car.name = "car" + i;
            car.transform.position = new Vector3(i * 8 - 8, 0, 60 + i * 60);
            car.AddComponent<SkillEditorCarController>().车辆是否运动 = true;
        }
        new GameObject("golds");
        go.SetActive(true);
    }

    // A skill's effect placed in the scene, played by Button_Start towards the mark ahead and ended by Button_End.
    static void SkillEffect()
    {
        var go = new GameObject("SkillEffect");
        var editor = go.AddComponent<SkillEditorController>();
        Tools.createGameObject("Car/Effect/effect_skill_play_12312");
        editor.markObj = new GameObject("mark");
        editor.markObj.transform.position = new Vector3(0, 0, 100);
        editor.shotTime = 1.5f;
        editor.自我演示 = true;
        Button(go, "Button_Start", editor.OnClickStart);
        Button(go, "Button_End", editor.OnClickEnd);
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Button(GameObject parent, string name, UnityAction onClick)
    {
        var go = Child(parent, name, typeof(Image), typeof(Button));
        if (onClick != null)
            go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }
}
