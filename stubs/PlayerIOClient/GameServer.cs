// Stand-in for the multiplayer service's game server and database: the rooms by id, the room
// factory, joining and leaving, and the BigDB tables, all in memory.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PlayerIOClient
{
    internal static class GameServer
    {
        public static readonly Dictionary<string, ServerRoom> Rooms = new Dictionary<string, ServerRoom>();

        static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> tables =
            new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        static readonly HashSet<ServerRoom> privateTables = new HashSet<ServerRoom>();
        static int lastRoomId;

        static GameServer()
        {
            foreach (ServerRoom room in PokerTableRoom.PrivateTables())
            {
                Rooms[room.Id] = room;
                privateTables.Add(room);
            }
        }

        #region BigDB
        public static Dictionary<string, Dictionary<string, object>> Table(string table)
        {
            Dictionary<string, Dictionary<string, object>> rows;
            if (!tables.TryGetValue(table, out rows)) tables[table] = rows = new Dictionary<string, Dictionary<string, object>>();
            return rows;
        }

        /// <summary>The live row (numbers as long, strings as string), created empty when missing.</summary>
        public static Dictionary<string, object> Row(string table, string key)
        {
            Dictionary<string, Dictionary<string, object>> rows = Table(table);
            Dictionary<string, object> row;
            if (!rows.TryGetValue(key, out row)) rows[key] = row = new Dictionary<string, object>();
            return row;
        }

        public static bool Exists(string table, string key)
        {
            return key != null && Table(table).ContainsKey(key);
        }

        public static Dictionary<string, object> PlayerObject(string connectUserId)
        {
            bool isNew = !Exists("PlayerObjects", connectUserId);
            Dictionary<string, object> row = Row("PlayerObjects", connectUserId);
            if (isNew)
            {
                row["nickname"] = connectUserId.StartsWith("simple") ? connectUserId.Substring(6) : "Player";
                row["avatar"] = 0L;
                row["coins"] = 10000L;
                row["handsplayed"] = 0L;
                row["handswon"] = 0L;
                row["bestwonamount"] = 0L;
                row["besthand"] = "";
                row["exp"] = 0L;
            }
            return row;
        }
        #endregion

        #region Rooms
        internal static SynchronizationContext Context()
        {
            return SynchronizationContext.Current ?? new SynchronizationContext();
        }

        internal static void Post(Action action)
        {
            Context().Post(_ => action(), null);
        }

        internal static bool IsFreshId(string roomId)
        {
            return string.IsNullOrEmpty(roomId) || roomId == "$service-room$";
        }

        static ServerRoom Make(string roomType)
        {
            switch (roomType)
            {
                case "GuestIDRoom": return new GuestIDRoom();
                case "UpdateRecordRoom": return new UpdateRecordRoom();
                case "LobbyRoom": return new LobbyRoom();
                case "AccountLinkRoom": return new AccountLinkRoom();
                case "PaymentRoom": return new PaymentRoom();
                case "PokerRoom": return new PokerTableRoom(false);
                case "PokerTournamentRoom": return new PokerTableRoom(true);
            }
            return null;
        }

        /// <summary>A new room of that type (null for an unknown type); a fresh id replaces "$service-room$", "" or null.</summary>
        internal static ServerRoom Create(string roomId, string roomType, Dictionary<string, string> roomData)
        {
            ServerRoom room = Make(roomType);
            if (room == null) return null;
            if (IsFreshId(roomId))
            {
                do roomId = "room" + (++lastRoomId); while (Rooms.ContainsKey(roomId));
            }
            room.Id = roomId;
            room.RoomType = roomType;
            if (roomData != null) room.RoomData = new Dictionary<string, string>(roomData);
            Rooms[roomId] = room;
            return room;
        }

        internal static void Join(Client client, ServerRoom room, Dictionary<string, string> joinData, SynchronizationContext context,
            Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (room == null || room.Closed)
            {
                errorCallback?.Invoke(new PlayerIOError(ErrorCode.UnknownRoom, "Unknown room"));
                return;
            }
            if (room.Users.Count >= room.MaxUsers)
            {
                errorCallback?.Invoke(new PlayerIOError(ErrorCode.RoomIsFull, "The room is full"));
                return;
            }
            Connection connection = new Connection(context, client, room);
            RoomUser user = new RoomUser
            {
                ConnectUserId = client.ConnectUserId,
                JoinData = joinData ?? new Dictionary<string, string>(),
                Connection = connection
            };
            connection.User = user;
            room.Users.Add(user);
            room.UserJoined(user);
            successCallback(connection);
        }

        /// <summary>Runs UserLeft; a room other than a private table closes when its last user has left.</summary>
        internal static void Leave(ServerRoom room, RoomUser user)
        {
            if (!room.Users.Remove(user)) return;
            room.UserLeft(user);
            if (room.Users.Count == 0 && !privateTables.Contains(room))
            {
                room.Closed = true;
                Rooms.Remove(room.Id);
            }
        }
        #endregion
    }
}
