using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;

// Starts the game in-process the way the launcher does, in an assembly load context of its own, so that a
// new GameHost is a restart of the game with fresh statics; it is driven through the engine's console.
public sealed class GameHost : IDisposable
{
    /// <summary>
    /// Only these assemblies get a copy of their own in each context. Everything else comes from
    /// the default context, so the string, object[] and StringWriter passed through reflection are
    /// the same types on both sides.
    /// </summary>
    static readonly string[] sOwn = { "Assembly-CSharp", "UnityEngine", "Plugins", "Launcher" };
    readonly Context mContext = new Context();
    readonly MethodInfo mExecute;
    readonly Assembly mEngine;

    class Context : AssemblyLoadContext
    {
        public Context() : base(false) { }

        protected override Assembly Load(AssemblyName name)
        {
            // Returning null hands the name back to the default context. The others are loaded by
            // file name from the test's output folder.
            return Array.IndexOf(sOwn, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    // scene: a test scene's name (the launcher's --scene), or null for the login screen; debug: the launcher's --debug.
    public GameHost(string dataPath, int serverPort, string scene = null, bool debug = false)
    {
        mEngine = mContext.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
        // Set before Boot, so every frame from the first is a fixed step of 1/60 s of game time,
        // whatever the machine's speed.
        captureFramerate = 60;
        mExecute = mEngine.GetType("UnityEngine.EngineConsole").GetMethod("Execute");
        // The battle server listens on serverPort + 1, which is why FreePort checks that port too.
        mContext.LoadFromAssemblyName(new AssemblyName("Launcher")).GetType("Launcher").GetMethod("Boot")
            .Invoke(null, new object[] { dataPath, "http://127.0.0.1:" + serverPort + "/race_car", scene, debug });
    }

    // The engine's Time.captureFramerate: 0 runs frames at the pace of the wall clock, which online races keep.
    public int captureFramerate
    {
        set { mEngine.GetType("UnityEngine.Time").GetProperty("captureFramerate").SetValue(null, value); }
    }

    // A free loopback port whose next port, the battle server's, is free too.
    public static int FreePort()
    {
        while (true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                var next = new TcpListener(IPAddress.Loopback, port + 1);
                next.Start();
                next.Stop();
                return port;
            }
            catch (SocketException)
            {
            }
            finally
            {
                // Runs on both the return and the retry, so the port is released before a server
                // binds it.
                listener.Stop();
            }
        }
    }

    public static string NewDataPath()
    {
        return Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid().ToString("N"));
    }

    // A console command (show, click PATH, type PATH TEXT, key NAME, touch X Y, wait SECONDS); what it printed.
    public string Run(string command)
    {
        var output = new StringWriter();
        mExecute.Invoke(null, new object[] { command, output });
        return output.ToString();
    }

    // Runs frames until `show` prints the text, for at most so many seconds of real time; the last `show`.
    public string WaitFor(string text, double seconds = 60)
    {
        var clock = Stopwatch.StartNew();
        string screen;
        // `show` runs before the time check, so a screen is always returned. On timeout it lacks
        // the text, and callers assert on it.
        while (!(screen = Run("show")).Contains(text) && clock.Elapsed.TotalSeconds < seconds)
            Run("wait 0.1");
        return screen;
    }

    // Runs frames until `show` no longer prints the text (a screen closed on the server's answer); the last `show`.
    public string WaitForGone(string text, double seconds = 60)
    {
        var clock = Stopwatch.StartNew();
        string screen;
        while ((screen = Run("show")).Contains(text) && clock.Elapsed.TotalSeconds < seconds)
            Run("wait 0.1");
        return screen;
    }

    // A value of the running game: a static method or property of a game type, then a chain of members.
    public object Eval(string type, params string[] chain)
    {
        // Each step resolves on the runtime type of the previous value. The first step has no
        // instance, so it must be static. A parameterless method is tried first, then a property,
        // then a field. A null in mid-chain leaves no type for the next name, and that step
        // throws.
        var t = mContext.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp")).GetType(type);
        object o = null;
        foreach (var name in chain)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var m = t.GetMethod(name, all, null, Type.EmptyTypes, null);
            var p = t.GetProperty(name, all);
            o = m != null ? m.Invoke(o, null) : p != null ? p.GetValue(o) : t.GetField(name, all).GetValue(o);
            t = o?.GetType();
        }
        return o;
    }

    // A field or property of the component of that type on the active object at the path; null when there is none.
    public object Member(string path, string component, string member)
    {
        var go = mEngine.GetType("UnityEngine.GameObject").GetMethod("Find", new[] { typeof(string) }).Invoke(null, new object[] { path });
        var c = go?.GetType().GetMethod("GetComponent", new[] { typeof(string) }).Invoke(go, new object[] { component });
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        // Only instance members; a property is tried before a field of the same name.
        return c == null ? null : c.GetType().GetProperty(member, all)?.GetValue(c) ?? c.GetType().GetField(member, all)?.GetValue(c);
    }

    // The game stops, but its load context is not unloaded, nor collectible: with unloading, or a collectible context,
    // games running beside it failed at random (lists of the engine found corrupt, casts failing, a test host crashed
    // by a NullReferenceException in an async continuation).
    public void Dispose()
    {
        Run("quit");
    }
}

// A game server on a free loopback port and a data folder for the games a test starts, as the launcher does.
public abstract class GameTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own server, ports and data
    /// folder.
    /// </summary>
    protected readonly int mPort = GameHost.FreePort();
    protected readonly string mData = GameHost.NewDataPath();
    protected readonly GameServer mServer;

    protected GameTests()
    {
        mServer = GameServer.Start(mPort, Path.Combine(AppContext.BaseDirectory, "Resources", "Config"));
    }

    public void Dispose()
    {
        mServer.Dispose();
    }

    protected GameHost Start(string dataPath = null)
    {
        // Without a path, every game of a test shares one data folder, so a later game logs in the
        // account an earlier one saved.
        var game = new GameHost(dataPath ?? mData, mPort);
        game.WaitFor("UIRoot/UILogin/Bundle");
        game.Run("wait 0.1");
        return game;
    }

    // Logs the saved account in as a player does: the start button is locked until the version check is
    // answered, so a tap that changes nothing is tapped again.
    protected static string Login(GameHost game)
    {
        string screen = "";
        // At most 10 taps, each given 3 s for the loading screen.
        for (int i = 0; i < 10 && !screen.Contains("UILoading") && !screen.Contains("UIMain"); i++)
        {
            game.Run("click UIRoot/UILogin/Button_SacnKey");
            screen = game.WaitFor("UIRoot/UILoading", 3);
        }
        return game.WaitFor("UIRoot/UIMain/userName", 60);
    }

    // Registers a new account; its first race (the guide race) follows, and its result screen.
    protected static string Register(GameHost game, string accountName)
    {
        game.Run("click UIRoot/UILogin/switch");
        game.Run("click UIRoot/UISignIn/registerNow");
        game.Run("type UIRoot/UIregister/input_name " + accountName);
        game.Run("type UIRoot/UIregister/input_num secret1");
        game.Run("type UIRoot/UIregister/input_num2 secret1");
        game.Run("click UIRoot/UIregister/Button_OK");
        return game.WaitFor("UIRoot/UIMain/userName");
    }

    // Registers, runs the guide race to its end and returns to the lobby.
    protected static string ToLobby(GameHost game, string accountName)
    {
        Register(game, accountName);
        // Register leaves the player in the guide race. Its reward screen comes at the end.
        game.WaitFor("UIRoot/UINGReward/Button_Ok", 60);
        game.Run("click UIRoot/UINGReward/Button_Ok");
        game.Run("click UIRoot/UIName/Button_Back");
        return game.WaitFor("UIRoot/UIMain/Button_Single");
    }
}
