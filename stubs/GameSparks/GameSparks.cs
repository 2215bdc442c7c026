// Stand-in for the GameSparks SDK and the game's server scripts on it: a plain server in the
// process. The service is always available; DeviceAuthenticationRequest signs this device in
// as a player (its id kept in gamesparks-device.txt in the data folder, made on first use).
// The players are kept in gamesparks-players.txt in the data folder, one "playerId level" a
// line (others can be put there by hand), read fresh on each request. Every request is
// answered on the next frame. Written from the game's calls (PlayerController, Leaderboard).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        internal static string playerId;

        public static bool Available { get { return true; } }
        public static bool Authenticated { get { return playerId != null; } }

        // Never fired: the service is available from the start (Available).
        public static event Action<bool> GameSparksAvailable;
        public static event Action<string> GameSparksAuthenticated;

        internal static void SignedIn()
        {
            if (GameSparksAuthenticated != null) GameSparksAuthenticated(playerId);
        }
    }

    public class GSData
    {
        readonly Dictionary<string, int> values;

        internal GSData(Dictionary<string, int> values) { this.values = values; }

        public int? GetInt(string key)
        {
            return values.TryGetValue(key, out int value) ? value : (int?)null;
        }
    }
}

namespace GameSparks.Api
{
    // What the server answers to a request.
    public class GSResponse
    {
        public bool HasErrors { get; internal set; }
        public GSData ScriptData { get; internal set; } = new GSData(new Dictionary<string, int>());
    }
}

namespace GameSparks.Api.Messages
{
    // A message to the server; its answer comes to the callback on the next frame.
    public abstract class GSRequest<TResponse> where TResponse : GSResponse
    {
        public void Send(Action<TResponse> callback)
        {
            Engine.Later(() => Answer(callback ?? (response => { })));
        }

        internal abstract void Answer(Action<TResponse> callback);
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSResponse { }

    public class LogEventResponse : GSResponse { }
}

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest : GSRequest<AuthenticationResponse>
    {
        internal override void Answer(Action<AuthenticationResponse> callback)
        {
            string file = Path.Combine(Application.persistentDataPath, "gamesparks-device.txt");
            string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
            if (id == "")
            {
                id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(file, id + "\n");
            }
            GS.playerId = id;
            Debug.Log("GameSparks: device authenticated as player " + id);
            callback(new AuthenticationResponse());
            GS.SignedIn();
        }
    }

    public class LogEventRequest : GSRequest<LogEventResponse>
    {
        string eventKey;
        readonly Dictionary<string, long> attributes = new Dictionary<string, long>();

        public LogEventRequest SetEventKey(string key) { eventKey = key; return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { attributes[key] = value; return this; }

        static string PlayersFile { get { return Path.Combine(Application.persistentDataPath, "gamesparks-players.txt"); } }

        internal override void Answer(Action<LogEventResponse> callback)
        {
            LogEventResponse response = new LogEventResponse();
            if (!GS.Authenticated) response.HasErrors = true;
            else if (eventKey == "LEVEL_COMPLETED_EVT" && attributes.TryGetValue("LEVEL", out long level)) Record(GS.playerId, level);
            else if (eventKey == "GET_LEVEL_COMPLETED_COUNT") response.ScriptData = CompletedCounts();
            else response.HasErrors = true;
            callback(response);
        }

        // Keeps the highest level the player completed; other lines stay as they are.
        static void Record(string playerId, long level)
        {
            List<string> lines = File.Exists(PlayersFile) ? new List<string>(File.ReadAllLines(PlayersFile)) : new List<string>();
            for (int i = 0; i < lines.Count; i++)
            {
                if (Parse(lines[i], out string id, out long reached) && id == playerId)
                {
                    if (level <= reached) return;
                    lines[i] = playerId + " " + level;
                    File.WriteAllLines(PlayersFile, lines);
                    return;
                }
            }
            lines.Add(playerId + " " + level);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(PlayersFile, lines);
        }

        // "COMPLETED_i" = how many players completed level i or higher, for i from 1 to the highest level reached.
        static GSData CompletedCounts()
        {
            List<long> levels = new List<long>();
            if (File.Exists(PlayersFile))
                foreach (string line in File.ReadAllLines(PlayersFile))
                    if (Parse(line, out string id, out long reached)) levels.Add(reached);
            long highest = 0;
            foreach (long reached in levels) highest = Math.Max(highest, reached);
            Dictionary<string, int> counts = new Dictionary<string, int>();
            for (long i = 1; i <= highest; i++)
            {
                int count = 0;
                foreach (long reached in levels) if (reached >= i) count++;
                counts["COMPLETED_" + i] = count;
            }
            return new GSData(counts);
        }

        // A "playerId level" line.
        static bool Parse(string line, out string id, out long level)
        {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            id = parts.Length == 2 ? parts[0] : null;
            level = 0;
            return id != null && long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out level);
        }
    }
}
