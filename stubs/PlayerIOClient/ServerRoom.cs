// Stand-in for the multiplayer service's game server: the contract every in-process room shares.
// The real service runs rooms on its own servers; here they run in the client's process.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PlayerIOClient
{
    /// <summary>A room on the stand-in server. Handlers run on the main thread.</summary>
    internal abstract class ServerRoom
    {
        public string Id;
        public string RoomType;
        public Dictionary<string, string> RoomData = new Dictionary<string, string>();
        public readonly List<RoomUser> Users = new List<RoomUser>();
        public bool Closed;

        /// <summary>JoinRoom answers RoomIsFull when Users.Count has reached this.</summary>
        public virtual int MaxUsers => int.MaxValue;

        public virtual void UserJoined(RoomUser user) { }
        public virtual void GotMessage(RoomUser user, Message message) { }
        public virtual void UserLeft(RoomUser user) { }

        /// <summary>Runs action on the main thread after seconds, unless the room has closed by then.</summary>
        public void Schedule(double seconds, Action action)
        {
            SynchronizationContext context = GameServer.Context();
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => context.Post(s => { if (!Closed) action(); }, null));
        }
    }

    /// <summary>One client's connection as the server sees it.</summary>
    internal sealed class RoomUser
    {
        public string ConnectUserId;
        public Dictionary<string, string> JoinData;
        public Connection Connection;

        public void Send(string type, params object[] args)
        {
            Connection.Deliver(new Message(type, args));
        }
    }
}
