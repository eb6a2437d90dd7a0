// Stand-in for the multiplayer service's client API: authentication, the client, rooms and the
// database, all answered in-process by GameServer. Callbacks are posted to the caller's
// SynchronizationContext and never run inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PlayerIOClient
{
    public delegate void Callback<T>(T value);

    public enum ErrorCode
    {
        GeneralError,
        InvalidAuth,
        UnknownRoom,
        RoomIsFull
    }

    public class PlayerIOError
    {
        public readonly ErrorCode ErrorCode;
        public readonly string Message;

        internal PlayerIOError(ErrorCode errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public override string ToString()
        {
            return ErrorCode + ": " + Message;
        }
    }

    public sealed class ServerEndpoint
    {
        public string Address;
        public int Port;

        public ServerEndpoint(string address, int port)
        {
            Address = address;
            Port = port;
        }
    }

    public static class PlayerIO
    {
        public static readonly QuickConnect QuickConnect = new QuickConnect();

        // username -> password of the "public" accounts
        internal static readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();

        /// <summary>
        /// The gameId and playerInsightSegments arguments are ignored here, so any game id
        /// authenticates, where PlayerIO fails the call for an unknown game.
        /// </summary>
        public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments,
            string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            Dictionary<string, string> args = authenticationArguments ?? new Dictionary<string, string>();
            GameServer.Post(() =>
            {
                string user, password, register;
                args.TryGetValue("username", out user);
                args.TryGetValue("password", out password);
                args.TryGetValue("register", out register);
                string error = null;
                if (connectionId == "guestregister")
                {
                    user = "guest";
                }
                else if (connectionId != "public" || string.IsNullOrEmpty(user))
                {
                    error = "Unknown connection or user";
                }
                else if (register == "true")
                {
                    if (Accounts.ContainsKey(user)) error = "The username is already taken";
                    else Accounts[user] = password;
                }
                else
                {
                    string stored;
                    if (!Accounts.TryGetValue(user, out stored) || stored != password) error = "Invalid username or password";
                }
                if (error != null) errorCallback?.Invoke(new PlayerIOError(ErrorCode.InvalidAuth, error));
                else successCallback(new Client("simple" + user));
            });
        }
    }

    public sealed class QuickConnect
    {
        internal QuickConnect() { }

        public void FacebookOAuthConnect(string gameId, string accessToken, string partnerId, string[] playerInsightSegments,
            Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            GameServer.Post(() =>
            {
                if (!string.IsNullOrEmpty(accessToken) && accessToken == FB.AccessToken)
                    successCallback(new Client("fb" + FB.UserId));
                else
                    errorCallback?.Invoke(new PlayerIOError(ErrorCode.InvalidAuth, "Invalid Facebook access token"));
            });
        }
    }

    public sealed class Client
    {
        public readonly string ConnectUserId;
        public readonly BigDB BigDB = new BigDB();
        public readonly Multiplayer Multiplayer;
        internal readonly List<Connection> Connections = new List<Connection>();

        internal Client(string connectUserId)
        {
            ConnectUserId = connectUserId;
            Multiplayer = new Multiplayer(this);
        }

        public void Logout()
        {
            foreach (Connection connection in Connections.ToArray()) connection.Disconnect();
        }
    }

    public sealed class Multiplayer
    {
        readonly Client client;

        /// <summary>Only stored: nothing connects to any address.</summary>
        public ServerEndpoint DevelopmentServer { get; set; }

        internal Multiplayer(Client client)
        {
            this.client = client;
        }

        public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
        {
            SynchronizationContext context = GameServer.Context();
            GameServer.Post(() =>
            {
                ServerRoom room;
                if (GameServer.IsFreshId(roomId) || !GameServer.Rooms.TryGetValue(roomId, out room))
                    room = GameServer.Create(roomId, roomType, roomData);
                if (room == null)
                    errorCallback?.Invoke(new PlayerIOError(ErrorCode.GeneralError, "Unknown room type " + roomType));
                else
                    GameServer.Join(client, room, joinData, context, successCallback, errorCallback);
            });
        }

        public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback,
            Callback<PlayerIOError> errorCallback)
        {
            SynchronizationContext context = GameServer.Context();
            GameServer.Post(() =>
            {
                ServerRoom room;
                GameServer.Rooms.TryGetValue(roomId ?? "", out room);
                GameServer.Join(client, room, joinData, context, successCallback, errorCallback);
            });
        }

        public void CreateRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData,
            Callback<string> successCallback, Callback<PlayerIOError> errorCallback)
        {
            GameServer.Post(() =>
            {
                ServerRoom room = GameServer.Create(roomId, roomType, roomData);
                if (room == null)
                    errorCallback?.Invoke(new PlayerIOError(ErrorCode.GeneralError, "Unknown room type " + roomType));
                else
                    successCallback(room.Id);
            });
        }

        public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset,
            Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            GameServer.Post(() =>
            {
                // Every open room of the type is listed, because the visible argument of
                // CreateJoinRoom and CreateRoom is ignored, where PlayerIO leaves rooms created
                // with visible false out of ListRooms.
                IEnumerable<RoomInfo> rooms = GameServer.Rooms.Values
                    .Where(r => !r.Closed && r.RoomType == roomType
                        && (searchCriteria == null || searchCriteria.All(c => r.RoomData.TryGetValue(c.Key, out string v) && v == c.Value)))
                    .Select(r => new RoomInfo(r.Id, r.RoomType, r.Users.Count, new Dictionary<string, string>(r.RoomData)))
                    .Skip(resultOffset);
                if (resultLimit > 0) rooms = rooms.Take(resultLimit);
                successCallback(rooms.ToArray());
            });
        }
    }

    public sealed class RoomInfo
    {
        public readonly string Id;
        public readonly string RoomType;
        public readonly int OnlineUsers;
        public readonly Dictionary<string, string> RoomData;

        internal RoomInfo(string id, string roomType, int onlineUsers, Dictionary<string, string> roomData)
        {
            Id = id;
            RoomType = roomType;
            OnlineUsers = onlineUsers;
            RoomData = roomData;
        }
    }

    public sealed class BigDB
    {
        internal BigDB() { }

        /// <summary>Gives null when the table holds no object with that key.</summary>
        public void Load(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
        {
            GameServer.Post(() =>
            {
                successCallback(GameServer.Exists(table, key) ? new DatabaseObject(key, GameServer.Row(table, key)) : null);
            });
        }

        /// <summary>Only the "Amount" index of Leaderboard is served: highest winamount first.</summary>
        public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit,
            Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            GameServer.Post(() =>
            {
                // The index, indexPath, start and stop arguments are ignored: every row of the
                // table comes back ordered by winamount, where PlayerIO's BigDB reads the named
                // index between start and stop.
                successCallback(GameServer.Table(table)
                    .Select(row => new DatabaseObject(row.Key, row.Value))
                    .OrderByDescending(o => o.GetLong("winamount", 0))
                    .Take(limit > 0 ? limit : int.MaxValue)
                    .ToArray());
            });
        }
    }

    /// <summary>A copy of a database row as it was when loaded.</summary>
    public sealed class DatabaseObject
    {
        public readonly string Key;
        readonly Dictionary<string, object> values;

        internal DatabaseObject(string key, Dictionary<string, object> row)
        {
            Key = key;
            values = new Dictionary<string, object>(row);
        }

        public string GetString(string name)
        {
            return (string)values[name];
        }

        public int GetInt(string name)
        {
            return Convert.ToInt32(values[name]);
        }

        public long GetLong(string name)
        {
            return Convert.ToInt64(values[name]);
        }

        public long GetLong(string name, long defaultValue)
        {
            object value;
            return values.TryGetValue(name, out value) ? Convert.ToInt64(value) : defaultValue;
        }
    }
}
