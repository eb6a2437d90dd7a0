// Stand-in for the multiplayer service's room connection and message: a connection links the
// client to an in-process ServerRoom; both directions are posted to the main thread's queue.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace PlayerIOClient
{
    public delegate void MessageReceivedEventHandler(object sender, Message e);

    public delegate void DisconnectEventHandler(object sender, string message);

    public sealed class Connection
    {
        readonly SynchronizationContext context;
        readonly Client client;
        readonly ServerRoom room;
        internal RoomUser User;

        public event MessageReceivedEventHandler OnMessage;
        public event DisconnectEventHandler OnDisconnect;

        public bool Connected { get; private set; }

        internal Connection(SynchronizationContext context, Client client, ServerRoom room)
        {
            this.context = context;
            this.client = client;
            this.room = room;
            Connected = true;
            client.Connections.Add(this);
        }

        public void AddOnMessage(MessageReceivedEventHandler handler)
        {
            OnMessage += handler;
        }

        public void AddOnDisconnect(DisconnectEventHandler handler)
        {
            OnDisconnect += handler;
        }

        public void Send(string type, params object[] args)
        {
            if (!Connected) return;
            Message message = new Message(type, args);
            Post(() => room.GotMessage(User, message));
        }

        /// <summary>Leaves the room after the messages already sent, then raises OnDisconnect.</summary>
        public void Disconnect()
        {
            if (!Connected) return;
            Connected = false;
            client.Connections.Remove(this);
            Post(() =>
            {
                GameServer.Leave(room, User);
                OnDisconnect?.Invoke(this, "Disconnected");
            });
        }

        /// <summary>Server to client: raises OnMessage on the client's thread while still connected.</summary>
        internal void Deliver(Message message)
        {
            Post(() =>
            {
                if (Connected) OnMessage?.Invoke(this, message);
            });
        }

        void Post(Action action)
        {
            context.Post(_ => action(), null);
        }
    }

    public sealed class Message
    {
        readonly object[] values;

        public string Type { get; private set; }
        public uint Count => (uint)values.Length;

        internal Message(string type, params object[] args)
        {
            Type = type;
            values = args ?? new object[0];
        }

        public string GetString(uint index)
        {
            return Convert.ToString(values[index], CultureInfo.InvariantCulture);
        }

        public int GetInt(uint index)
        {
            return Convert.ToInt32(values[index], CultureInfo.InvariantCulture);
        }

        public long GetLong(uint index)
        {
            return Convert.ToInt64(values[index], CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(uint index)
        {
            return Convert.ToBoolean(values[index], CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Type + "(" + string.Join(", ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))) + ")";
        }
    }
}
