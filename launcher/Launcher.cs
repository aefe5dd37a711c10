// The start: in Unity the first scene holds the objects that start the game; here they are created in code,
// the stand-in game server is started when none answers on PlatformMetaData's url, and the stand-in engine's
// player loop runs with its console (show, click PATH, type PATH TEXT, key NAME, touch X Y, wait SECONDS, quit).
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public static class Launcher
{
    public static void Main(string[] args)
    {
        string dataPath = args.Length > 1 && args[0] == "--data" ? args[1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "race-game");
        EnsureServer(new Uri(PlatformMetaData.Instance.url).Port);
        Boot(dataPath, PlatformMetaData.Instance.url);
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

    // The first scene's objects, in the order the start-up code finds them; url is the gate server's.
    public static void Boot(string dataPath, string url)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        PlatformMetaData.Instance.url = url;
        new GameObject("Purchase", typeof(Purchase));
        var ui = new GameObject("UIRoot", typeof(StoryDataManager));
        var camera = new GameObject("UICamera", typeof(Camera));
        camera.transform.SetParent(ui.transform);
        ui.AddComponent<UIManager>().cameraUI = camera.GetComponent<Camera>();
        new GameObject("GameManager", typeof(NetManager), typeof(AudioManager), typeof(GamePlatform), typeof(ApplicationManager), typeof(LoginManager),
            typeof(PVEManager), typeof(URLManager), typeof(HorseRaceManager), typeof(MsgPVPManager), typeof(GroupInviteManager), typeof(PVENetWorkManager), typeof(PVPNetWorkManager));
        UILogin.Create();
    }
}
