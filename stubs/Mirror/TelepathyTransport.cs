// Stand-in for Mirror's Telepathy transport: real TCP. The server listens on the loopback address at `port` (it
// never opens a port to other machines, so a client given one of this machine's own addresses connects through
// loopback). Each message is a frame: a 4-byte little-endian length, then the bytes. Socket threads only queue
// connect, data and disconnect events; ServerEarlyUpdate/ClientEarlyUpdate raise them on the main thread.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Mirror
{
    public class TelepathyTransport : Transport
    {
        public ushort port = 7777;
        // The TELEPATHY_PORT setting moves every copy on this machine to another port (so test runs don't clash).
        ushort Port => ushort.TryParse(Environment.GetEnvironmentVariable("TELEPATHY_PORT"), out ushort p) ? p : port;

        /// <summary>
        /// Frames up to 16 MiB are accepted here, while Mirror's TelepathyTransport has a default
        /// maximum message size of 16 KiB for both server and client.
        /// </summary>
        const int MaxFrameSize = 16 * 1024 * 1024;
        enum Kind { Connected, Data, Disconnected }
        readonly struct Event
        {
            public readonly Kind kind;
            public readonly int connectionId;
            public readonly byte[] data;
            public Event(Kind kind, int connectionId, byte[] data = null) { this.kind = kind; this.connectionId = connectionId; this.data = data; }
        }

        // Each start makes a new queue: threads of a stopped server or client keep writing to one nobody reads.
        TcpListener listener;
        ConcurrentQueue<Event> serverEvents;
        ConcurrentDictionary<int, TcpClient> serverClients = new ConcurrentDictionary<int, TcpClient>();
        int nextConnectionId;

        readonly object clientLock = new object();
        TcpClient client;
        ConcurrentQueue<Event> clientEvents;

        // ---- server ----
        public override void ServerStart()
        {
            var events = serverEvents = new ConcurrentQueue<Event>();
            var clients = serverClients = new ConcurrentDictionary<int, TcpClient>();
            try
            {
                listener = new TcpListener(IPAddress.Loopback, Port);
                listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError($"LAN server: port {Port} cannot be used ({e.Message})");
                listener = null;
                return;
            }
            Debug.Log($"LAN server: waiting for players on port {Port}");
            TcpListener l = listener;
            new Thread(() => AcceptLoop(l, events, clients)) { IsBackground = true, Name = "Telepathy server" }.Start();
        }

        void AcceptLoop(TcpListener l, ConcurrentQueue<Event> events, ConcurrentDictionary<int, TcpClient> clients)
        {
            try
            {
                while (true)
                {
                    TcpClient c = l.AcceptTcpClient();
                    c.NoDelay = true;
                    int id = Interlocked.Increment(ref nextConnectionId);
                    clients[id] = c;
                    events.Enqueue(new Event(Kind.Connected, id));
                    new Thread(() =>
                    {
                        try { ReceiveLoop(c, id, events); }
                        finally { clients.TryRemove(id, out _); }
                    }) { IsBackground = true, Name = "Telepathy server connection " + id }.Start();
                }
            }
            catch (Exception) { /* the listener was stopped */ }
        }

        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = Channels.Reliable)
        {
            if (serverClients.TryGetValue(connectionId, out TcpClient c)) Send(c, segment);
        }

        public override void ServerDisconnect(int connectionId)
        {
            if (serverClients.TryGetValue(connectionId, out TcpClient c)) Close(c);
        }

        public override void ServerStop()
        {
            listener?.Stop();
            listener = null;
            serverEvents = null;
            foreach (TcpClient c in serverClients.Values.ToList()) Close(c);
            serverClients = new ConcurrentDictionary<int, TcpClient>();
        }

        public override void ServerEarlyUpdate()
        {
            ConcurrentQueue<Event> events = serverEvents;
            while (events != null && serverEvents == events && events.TryDequeue(out Event e))
            {
                try
                {
                    switch (e.kind)
                    {
                        case Kind.Connected: OnServerConnected?.Invoke(e.connectionId); break;
                        case Kind.Data: OnServerDataReceived?.Invoke(e.connectionId, new ArraySegment<byte>(e.data), Channels.Reliable); break;
                        case Kind.Disconnected: OnServerDisconnected?.Invoke(e.connectionId); break;
                    }
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // ---- client ----
        public override void ClientConnect(string address)
        {
            ConcurrentQueue<Event> events;
            lock (clientLock)
            {
                events = clientEvents = new ConcurrentQueue<Event>();
            }
            new Thread(() => ClientThread(address, events)) { IsBackground = true, Name = "Telepathy client" }.Start();
        }

        void ClientThread(string address, ConcurrentQueue<Event> events)
        {
            TcpClient c = null;
            try
            {
                IPAddress ip = Resolve(address);
                c = new TcpClient(ip.AddressFamily) { NoDelay = true };
                lock (clientLock)
                {
                    if (clientEvents != events) { c.Close(); return; }
                    client = c;
                }
                c.Connect(ip, Port);
            }
            catch (Exception e)
            {
                Debug.Log($"LAN client: no connection to {address}:{Port} ({e.Message})");
                c?.Close();
                events.Enqueue(new Event(Kind.Disconnected, 0));
                return;
            }
            events.Enqueue(new Event(Kind.Connected, 0));
            ReceiveLoop(c, 0, events);
        }

        // A name or address of this machine goes to loopback, where the server listens.
        static IPAddress Resolve(string address)
        {
            if (!IPAddress.TryParse(address, out IPAddress ip))
                ip = Dns.GetHostAddresses(address).OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).First();
            if (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any)) return IPAddress.Loopback;
            try { if (Dns.GetHostAddresses(Dns.GetHostName()).Contains(ip)) return IPAddress.Loopback; }
            catch (SocketException) { }
            return ip;
        }

        public override void ClientSend(ArraySegment<byte> segment, int channelId = Channels.Reliable)
        {
            TcpClient c = client;
            if (c != null && c.Connected) Send(c, segment);
        }

        public override void ClientDisconnect()
        {
            TcpClient c;
            lock (clientLock)
            {
                c = client;
                client = null;
                clientEvents = null;
            }
            if (c != null) Close(c);
        }

        public override void ClientEarlyUpdate()
        {
            ConcurrentQueue<Event> events = clientEvents;
            while (events != null && clientEvents == events && events.TryDequeue(out Event e))
            {
                try
                {
                    switch (e.kind)
                    {
                        case Kind.Connected: OnClientConnected?.Invoke(); break;
                        case Kind.Data: OnClientDataReceived?.Invoke(new ArraySegment<byte>(e.data), Channels.Reliable); break;
                        case Kind.Disconnected:
                            lock (clientLock)
                            {
                                if (clientEvents == events) { clientEvents = null; client = null; }
                            }
                            OnClientDisconnected?.Invoke();
                            break;
                    }
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        public override void Shutdown()
        {
            ClientDisconnect();
            ServerStop();
        }

        void OnDestroy() => Shutdown();

        // ---- frames ----
        static void ReceiveLoop(TcpClient c, int connectionId, ConcurrentQueue<Event> events)
        {
            try
            {
                NetworkStream stream = c.GetStream();
                var header = new byte[4];
                while (ReadExactly(stream, header))
                {
                    // Telepathy itself writes this length big-endian, so frames from this stub and
                    // from a real Telepathy peer cannot be read by each other.
                    int size = BinaryPrimitives.ReadInt32LittleEndian(header);
                    if (size < 0 || size > MaxFrameSize) break;
                    var data = new byte[size];
                    if (!ReadExactly(stream, data)) break;
                    events.Enqueue(new Event(Kind.Data, connectionId, data));
                }
            }
            catch (Exception) { /* closed by either side */ }
            finally
            {
                c.Close();
                events.Enqueue(new Event(Kind.Disconnected, connectionId));
            }
        }

        static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        static void Send(TcpClient c, ArraySegment<byte> segment)
        {
            var frame = new byte[4 + segment.Count];
            BinaryPrimitives.WriteInt32LittleEndian(frame, segment.Count);
            Array.Copy(segment.Array, segment.Offset, frame, 4, segment.Count);
            try
            {
                // The frame is written on the calling thread, which waits until the socket has
                // taken it; Telepathy instead queues each send and writes it on a send thread for
                // that connection.
                lock (c) c.GetStream().Write(frame, 0, frame.Length);
            }
            catch (Exception) { Close(c); }
        }

        static void Close(TcpClient c)
        {
            try { c.Client?.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            c.Close();
        }
    }
}
