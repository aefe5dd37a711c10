// The start: in Unity the first scene holds the objects that start the game; here they are created in code,
// the stand-in game server is started when none answers on PlatformMetaData's url, and the stand-in engine's
// player loop runs with its console (show, click PATH, type PATH TEXT, key NAME, touch X Y, wait SECONDS, quit).
// Options: --data DIR (persistentDataPath), --scene NAME (a makers' test scene, Scenes.cs), --debug (isDebugMode).
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public static class Launcher
{
    public static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data"), scene = Array.IndexOf(args, "--scene");
        string dataPath = data >= 0 && data + 1 < args.Length ? args[data + 1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "race-game");
        EnsureServer(new Uri(PlatformMetaData.Instance.url).Port);
        Boot(dataPath, PlatformMetaData.Instance.url, scene >= 0 && scene + 1 < args.Length ? args[scene + 1] : null, Array.IndexOf(args, "--debug") >= 0);
        EngineConsole.Run(Console.In, Console.Out);
    }

    // Starts the stand-in server as a process of its own, so that it outlives a restart of the game.
    static void EnsureServer(int port)
    {
        try
        {
            using (new TcpClient("127.0.0.1", port))
                return;
        }
        catch (SocketException)
        {
        }
        string dir = AppContext.BaseDirectory;
        var info = new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(dir, "GameServer.dll"), "--port", port.ToString(), "--config", Path.Combine(dir, "Resources", "Config") },
            RedirectStandardOutput = true,
        };
        Process.Start(info);
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                    return;
            }
            catch (SocketException)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
    }

    // The first scene's objects, in the order the start-up code finds them, or with a scene's name the objects of
    // that test scene (Scenes.cs) instead of the login screen; url is the gate server's; debug sets isDebugMode.
    public static void Boot(string dataPath, string url, string scene, bool debug)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        PlatformMetaData.Instance.url = url;
        PlatformMetaData.Instance.isDebugMode |= debug;
        new GameObject("Purchase", typeof(Purchase));
        var ui = new GameObject("UIRoot", typeof(StoryDataManager));
        var camera = new GameObject("UICamera", typeof(Camera));
        camera.transform.SetParent(ui.transform);
        ui.AddComponent<UIManager>().cameraUI = camera.GetComponent<Camera>();
        var fps = new GameObject("ShowFps", typeof(UnityEngine.UI.Text));
        fps.transform.SetParent(ui.transform);
        fps.AddComponent<ShowFps>().label = fps.GetComponent<UnityEngine.UI.Text>();
        new GameObject("GameManager", typeof(NetManager), typeof(AudioManager), typeof(GamePlatform), typeof(ApplicationManager), typeof(LoginManager),
            typeof(PVEManager), typeof(URLManager), typeof(HorseRaceManager), typeof(MsgPVPManager), typeof(GroupInviteManager), typeof(PVENetWorkManager), typeof(PVPNetWorkManager));
        if (scene == null)
            UILogin.Create();
        else
            Scenes.Create(scene);
    }
}
