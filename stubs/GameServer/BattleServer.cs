// A stand-in for the game's battle server, written for this project so that the client's own PVPSocket and
// PVPNetWorkManager run: it is not the real server. TCP on 127.0.0.1, one JSON object a line ending "\r\n" both
// ways; the client names each message by "cmd" and adds its "userId"; the answers are flat and carry the server's
// clock "t" (unix ms, the clock the client's GetRealTick reads).
// A room is a race that the HTTP side opened (Open: its gameData, as PVP.GetGameData hands it out). It relays the
// race the way the client's PVPVirtualNetManager does it locally:
//   PVP.checkDelay {cst}      → {cst, t}, on any connection (the client's clock check before matching; a userId
//                               names the connection's player);
//   PVP.init / any message    → the connection is the sender's, in the open room where it races;
//   PVP.GetGameData           → {state: 0 no room | 1 prepare | 2 started | 3 finished, gameData};
//   PVP.BattleReady           → when every real player is ready (or 5 s after the first), PVP.countdown {cd,
//                               gameStartTime} every 100 ms until cd ≤ 0; a player ready after the start is sent
//                               the last countdown and every turn so far (the turns it lost);
//   PVP.Event {events, lost?} → the sender's own events ([kind, its userId, …]) go into the next turn; at
//                               gameStartTime + k·frameTime turn k is closed and sent to every ready player as
//                               PVP.run {netTurn:k, events:[{turn:k, events:[all players' events]}]}; robots send
//                               nothing, so their cars run by the race's own rules (straight on, props fired by
//                               themselves); lost:1 → the turns after its netTurn are sent again;
//   PVP.ReportResult {ranks}  → the first real player's ranks are the room's result (onResult); → PVP.result {force:0}.
// The makers' test scenes' messages (PVP.testLogin, PVP.testReady, platform.guest, room.enter) are in BattleTests.cs.
// Turns go on until each real player connected has reported; then, or when no real player has been connected for a
// minute, the room closes (onClose).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class BattleServer : IDisposable
{
    const int sReadyWait = 5000, sAbandonTime = 60000, sTurnsPerMessage = 50;

    public sealed class Room
    {
        public readonly JsonObject gameData;
        internal readonly HashSet<string> realPlayers;
        internal readonly Action<Room> onResult, onClose;
        internal readonly List<JsonArray> turns = new List<JsonArray>(); // turns[k - 1]: the events of turn k
        internal JsonArray pending = new JsonArray();
        internal readonly HashSet<string> ready = new HashSet<string>(), reported = new HashSet<string>();
        internal long firstReady, startTime, lastCountdown, lastSeen;
        internal bool countdownDone;

        internal Room(JsonObject data, Action<Room> result, Action<Room> close)
        {
            gameData = data;
            onResult = result;
            onClose = close;
            realPlayers = new HashSet<string>(data["players"].AsArray().Where(p => (int?)p["real"] != 0).Select(p => p["userId"].ToString()));
        }

        // The ranks of the first PVP.ReportResult, or null.
        public JsonArray result { get; internal set; }
        public bool closed { get; internal set; }
    }

    sealed class Connection
    {
        public TcpClient client;
        public Stream stream;
        public string userId;
        public Room room;
        public int sentTurn = -1; // the last turn sent; -1 until ready
    }

    readonly TcpListener mListener;
    readonly object mLock;
    readonly int mFrameTime, mCountdownTime;
    readonly List<Room> mRooms = new List<Room>();
    readonly List<Connection> mConnections = new List<Connection>();
    volatile bool mRunning = true;

    // Listens on 127.0.0.1:port; lockObject is the one the room's owners change their state under.
    public BattleServer(int port, int frameTime, int countdownTime, object lockObject)
    {
        mFrameTime = frameTime;
        mCountdownTime = countdownTime;
        mLock = lockObject;
        mListener = new TcpListener(IPAddress.Loopback, port);
        mListener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
        new Thread(Tick) { IsBackground = true }.Start();
    }

    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

    // Opens a room for a race: gameData holds gameId and players [{userId, real, …}]; onResult is called once with
    // the room's first result, onClose once when it closes (both under the lock).
    public Room Open(JsonObject gameData, Action<Room> onResult, Action<Room> onClose)
    {
        lock (mLock)
        {
            var room = new Room(gameData, onResult, onClose) { lastSeen = Now() };
            mRooms.Add(room);
            return room;
        }
    }

    // The players of its open connections (each connection's userId, once a message named it).
    public string[] players
    {
        get { lock (mLock) return mConnections.Select(c => c.userId).Where(u => u != null).ToArray(); }
    }

    // The players that said they were ready (PVP.BattleReady) in each of its open rooms, by the room's gameId.
    public Dictionary<string, string[]> ready
    {
        get { lock (mLock) return mRooms.ToDictionary(r => r.gameData["gameId"].ToString(), r => r.ready.ToArray()); }
    }

    public void Dispose()
    {
        mRunning = false;
        mListener.Stop();
        lock (mLock)
            foreach (var c in mConnections.ToList())
                Drop(c);
    }

    void Accept()
    {
        while (mRunning)
        {
            TcpClient client;
            try { client = mListener.AcceptTcpClient(); }
            catch (Exception) { return; }
            var c = new Connection { client = client, stream = client.GetStream() };
            lock (mLock)
                mConnections.Add(c);
            new Thread(() => Read(c)) { IsBackground = true }.Start();
        }
    }

    void Read(Connection c)
    {
        try
        {
            var reader = new StreamReader(c.stream, new UTF8Encoding(false));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                var msg = JsonNode.Parse(line) as JsonObject;
                if (msg != null)
                    lock (mLock)
                        Handle(c, msg);
            }
        }
        catch (Exception)
        {
        }
        lock (mLock)
            Drop(c);
    }

    void Drop(Connection c)
    {
        mConnections.Remove(c);
        c.client.Close();
    }

    void Handle(Connection c, JsonObject msg)
    {
        string cmd = msg["cmd"]?.ToString() ?? "";
        string userId = msg["userId"]?.ToString();
        if (cmd == "PVP.checkDelay")
        {
            c.userId = c.userId ?? userId;
            Send(c, new JsonObject { ["cmd"] = cmd, ["cst"] = msg["cst"]?.DeepClone() });
            return;
        }
        if (c.room == null && userId != null)
        {
            c.userId = userId;
            c.room = mRooms.LastOrDefault(r => r.realPlayers.Contains(userId));
        }
        var room = c.room;
        switch (cmd)
        {
            case "PVP.GetGameData":
                int state = room == null ? 0 : room.result != null ? 3 : room.startTime > 0 ? 2 : 1;
                var answer = new JsonObject { ["cmd"] = cmd, ["state"] = state };
                if (room != null) answer["gameData"] = room.gameData.DeepClone();
                Send(c, answer);
                break;
            case "PVP.BattleReady":
                if (room == null) break;
                room.ready.Add(c.userId);
                if (room.firstReady == 0) room.firstReady = Now();
                c.sentTurn = 0;
                if (room.countdownDone)
                {
                    Send(c, Countdown(room));
                    SendTurns(c, 1, room.turns.Count);
                }
                break;
            case "PVP.Event":
                if (room == null || room.startTime == 0) break;
                foreach (var e in (msg["events"] as JsonArray ?? new JsonArray()).OfType<JsonArray>())
                    if (e.Count > 1 && e[1]?.ToString() == c.userId)
                        room.pending.Add(e.DeepClone());
                if ((int?)msg["lost"] == 1 && int.TryParse(msg["netTurn"]?.ToString(), out int netTurn))
                    SendTurns(c, netTurn + 1, room.turns.Count);
                break;
            case "PVP.ReportResult":
                if (room == null) break;
                room.reported.Add(c.userId);
                if (room.result == null && msg["ranks"] is JsonArray ranks)
                {
                    room.result = (JsonArray)ranks.DeepClone();
                    room.onResult?.Invoke(room);
                }
                Send(c, new JsonObject { ["cmd"] = "PVP.result", ["force"] = 0 });
                break;
            default:
                HandleTest(c, cmd, msg);
                break;
        }
    }

    JsonObject Countdown(Room room)
    {
        return new JsonObject { ["cmd"] = "PVP.countdown", ["cd"] = room.startTime - Now(), ["gameStartTime"] = room.startTime };
    }

    // Sends turns from..to (as many messages as it takes), at least up to what the connection was sent.
    void SendTurns(Connection c, int from, int to)
    {
        for (int start = Math.Max(from, 1); start <= to; start += sTurnsPerMessage)
        {
            int end = Math.Min(to, start + sTurnsPerMessage - 1);
            var events = new JsonArray();
            for (int k = start; k <= end; k++)
                events.Add(new JsonObject { ["turn"] = k, ["events"] = c.room.turns[k - 1].DeepClone() });
            Send(c, new JsonObject { ["cmd"] = "PVP.run", ["netTurn"] = end, ["events"] = events });
        }
        c.sentTurn = Math.Max(c.sentTurn, to);
    }

    void Send(Connection c, JsonObject msg)
    {
        msg["t"] = Now();
        byte[] bytes = Encoding.UTF8.GetBytes(msg.ToJsonString() + "\r\n");
        try { c.stream.Write(bytes, 0, bytes.Length); }
        catch (Exception) { c.client.Close(); }
    }

    // The rooms' clock: starts, countdowns, turns, and rooms left alone.
    void Tick()
    {
        while (mRunning)
        {
            Thread.Sleep(5);
            lock (mLock)
                foreach (var room in mRooms.Where(r => !r.closed).ToList())
                    Tick(room, Now());
        }
    }

    void Tick(Room room, long now)
    {
        var players = mConnections.Where(c => c.room == room).ToList();
        var present = room.realPlayers.Where(p => players.Any(c => c.userId == p)).ToList();
        if (present.Count > 0) room.lastSeen = now;
        if (now - room.lastSeen > sAbandonTime || room.result != null && present.All(room.reported.Contains))
        {
            Close(room);
            return;
        }
        if (room.startTime == 0)
        {
            if (room.firstReady > 0 && (room.realPlayers.All(room.ready.Contains) || now - room.firstReady > sReadyWait))
                room.startTime = now + mCountdownTime;
            return;
        }
        var ready = players.Where(c => c.sentTurn >= 0).ToList();
        if (!room.countdownDone && now - room.lastCountdown >= 100)
        {
            room.lastCountdown = now;
            room.countdownDone = now >= room.startTime;
            foreach (var c in ready)
                Send(c, Countdown(room));
        }
        while (room.countdownDone && now >= room.startTime + (room.turns.Count + 1L) * mFrameTime)
        {
            room.turns.Add(room.pending);
            room.pending = new JsonArray();
            foreach (var c in ready)
                SendTurns(c, c.sentTurn + 1, room.turns.Count);
        }
    }

    void Close(Room room)
    {
        room.closed = true;
        mRooms.Remove(room);
        room.onClose?.Invoke(room);
    }
}
