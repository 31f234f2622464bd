// Stand-in for the outside GroupLab.Networking library, written from the project's calls
// (DictionaryManager, PresenceDataInput/Output, ProximityClientConnection, PresenceManager, the server's frmMain).
// One dictionary hosts (IsHost, set by the server's connection before Open) and listens on the ip:port
// of its Url; the others connect to it. Each keeps a local copy of every key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GroupLab.Networking
{
    /// <summary>
    /// A dictionary of '/'-paths shared over TCP. Writes (Add, the indexer, Remove) are copied during the
    /// call, applied locally, notified to local subscriptions and sent to every connected dictionary (a
    /// host relays a client's write to the other clients). A client gets the host's whole content just
    /// after Connected, as ordinary add notifications. Events and notifications arrive on the
    /// dictionary's own event thread, one at a time and in order; callers marshal to their UI.
    /// An unexpected loss raises Disconnected (Expected false); if a handler sets Retry with
    /// RetryIntervals, the dictionary then waits each interval in turn and tries again (Status is
    /// Reconnecting), raising Connected on success or Disconnected once more when the plan runs out.
    /// </summary>
    public class SharedDictionary : IDisposable
    {
        /// <summary>One key and its value.</summary>
        public class Entry
        {
            private readonly string path;
            private readonly object value;

            public Entry(string path, object value) { this.path = path; this.value = value; }

            public string Path { get { return path; } }
            public object Value { get { return value; } }
        }

        /// <summary>This dictionary's identity on the network.</summary>
        public class ConnectionInfo
        {
            private readonly Guid id;
            internal ConnectionInfo(Guid id) { this.id = id; }
            public Guid Id { get { return id; } }
        }

        private class Slot
        {
            public object Value;
            public byte[] Bytes;
        }

        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);
        private const int HandshakeTimeoutMs = 10000;

        public event EventHandler Connected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler ClientsChanged;

        private readonly object sync = new object();
        private readonly SortedDictionary<string, Slot> store = new SortedDictionary<string, Slot>(StringComparer.Ordinal);
        private readonly List<Subscription> subs = new List<Subscription>();
        private readonly EventThread events = new EventThread();
        private readonly ConnectionInfo me = new ConnectionInfo(Guid.NewGuid());
        private ConnectionStatus status = ConnectionStatus.Closed;
        private int generation;                             // bumped by Open and Close; older work stops
        private bool hosting;                               // mode of the current link
        private string hostName;
        private int port;
        private TcpListener listener;                       // host: the listening socket
        private readonly List<Peer> clients = new List<Peer>(); // host: connected clients
        private Peer server;                                // client: the link to the host
        private TcpClient pending;                          // client: socket being connected
        private bool disposed;

        /// <summary>"tcp://ip:port": where a host listens and a client connects.</summary>
        public string Url { get; set; }

        /// <summary>Host mode: Open listens on Url instead of connecting to it. Read at Open.</summary>
        public bool IsHost { get; set; }

        public ConnectionStatus Status { get { lock (sync) return status; } }

        public ConnectionInfo Connection { get { return me; } }

        /// <summary>Ids of the dictionaries linked to this one: a host's clients, or a client's host.</summary>
        public ICollection ConnectedDictionaries
        {
            get
            {
                lock (sync)
                {
                    List<Guid> ids = clients.Select(p => p.Id).ToList();
                    if (server != null) ids.Add(server.Id);
                    return ids;
                }
            }
        }

        /// <summary>Messages queued for sending and not yet written to the network.</summary>
        public int PendingTransmitCount
        {
            get { lock (sync) return clients.Sum(p => p.Pending) + (server != null ? server.Pending : 0); }
        }

        public int EntryCount { get { lock (sync) return store.Count; } }

        #region Keys

        /// <summary>Gets a key's value (null if missing); setting is the same as Add.</summary>
        public object this[string path]
        {
            get
            {
                lock (sync)
                {
                    Slot s;
                    return store.TryGetValue(path, out s) ? s.Value : null;
                }
            }
            set { Add(path, value); }
        }

        /// <summary>Adds or replaces a key. The value is copied now, so the caller may change it afterwards.</summary>
        public void Add(string path, object value)
        {
            if (path == null) throw new ArgumentNullException("path");
            byte[] bytes = ValueCopy.ToBytes(value);
            Slot slot = new Slot { Value = ValueCopy.FromBytes(bytes), Bytes = bytes };
            byte[] frame = Wire.Build(Wire.Set, w =>
            {
                w.Write(me.Id.ToByteArray());
                w.Write(path);
                Wire.WriteBytes(w, bytes);
            });
            lock (sync)
            {
                ApplySet(path, slot, me.Id);
                Broadcast(frame, null);
            }
        }

        /// <summary>Removes the key, or every key the pattern matches.</summary>
        public void Remove(string pattern)
        {
            if (pattern == null) throw new ArgumentNullException("pattern");
            byte[] frame = Wire.Build(Wire.Remove, w =>
            {
                w.Write(me.Id.ToByteArray());
                w.Write(pattern);
            });
            lock (sync)
            {
                ApplyRemove(pattern, me.Id);
                Broadcast(frame, null);
            }
        }

        public bool Contains(string pattern)
        {
            lock (sync) return store.Keys.Any(k => PathPattern.Matches(pattern, k));
        }

        /// <summary>The entries whose keys match, parents before children.</summary>
        public IEnumerable<Entry> GetEntries(string pattern)
        {
            lock (sync)
            {
                return store.Where(p => PathPattern.Matches(pattern, p.Key))
                    .Select(p => new Entry(p.Key, p.Value.Value)).ToList();
            }
        }

        internal void AddSubscription(Subscription s)
        {
            lock (sync) if (!subs.Contains(s)) subs.Add(s);
        }

        internal void RemoveSubscription(Subscription s)
        {
            lock (sync) subs.Remove(s);
        }

        // The three below run under sync, so that store, notifications and sends keep one order.
        private void ApplySet(string path, Slot slot, Guid origin)
        {
            bool existed = store.ContainsKey(path);
            store[path] = slot;
            Notify(path, slot.Value, existed ? SubscriptionNotification.ValueChanged : SubscriptionNotification.ValueAdded, origin);
        }

        private void ApplyRemove(string pattern, Guid origin)
        {
            // Deepest keys first, so a subtree's root goes last.
            List<string> keys = store.Keys.Where(k => PathPattern.Matches(pattern, k)).Reverse().ToList();
            foreach (string k in keys)
            {
                object old = store[k].Value;
                store.Remove(k);
                Notify(k, old, SubscriptionNotification.ValueRemoved, origin);
            }
        }

        private void Broadcast(byte[] frame, Peer except)
        {
            if (status != ConnectionStatus.Open) return;
            foreach (Peer p in clients) if (p != except) p.Send(frame);
            if (server != null) server.Send(frame);
        }

        private void Notify(string path, object value, SubscriptionNotification reason, Guid origin)
        {
            events.Post(() =>
            {
                Subscription[] targets;
                lock (sync) targets = subs.ToArray();
                SubscriptionEventArgs e = null;
                foreach (Subscription s in targets)
                {
                    if (!s.Matches(path)) continue;
                    if (e == null) e = new SubscriptionEventArgs(new Entry(path, value), value, reason, null, origin);
                    s.Raise(e);
                }
            });
        }

        #endregion

        #region Link

        /// <summary>
        /// Opens the link: a host listens on Url, a client connects to it. With wait it returns once
        /// Connected (or, on failure, Disconnected) has been raised; it never throws for a failed link.
        /// </summary>
        public void Open(bool wait)
        {
            int gen;
            lock (sync)
            {
                if (disposed) throw new ObjectDisposedException("SharedDictionary");
                if (status != ConnectionStatus.Closed) return;
                gen = ++generation;
                status = ConnectionStatus.Opening;
                hosting = IsHost;
                ParseUrl(Url, out hostName, out port);
            }
            if (hosting)
            {
                OpenHost(gen);
                events.PostAndWait(() => { }, wait);
                return;
            }
            ManualResetEventSlim done = new ManualResetEventSlim(false);
            Thread t = new Thread(() =>
            {
                try
                {
                    if (!TryConnect(gen, done)) Failed(gen, false);
                }
                finally
                {
                    if (!events.Post(() => done.Set())) done.Set();
                }
            });
            t.IsBackground = true;
            t.Name = "SharedDictionary connect";
            t.Start();
            if (wait && !events.IsCurrent) done.Wait();
        }

        /// <summary>Closes the link (stopping any retries) and raises Disconnected with Expected true.</summary>
        public void Close(bool wait)
        {
            TcpListener l = null;
            List<Peer> links = null;
            TcpClient pend = null;
            bool hadClients = false, otherIsClosing = false;
            lock (sync)
            {
                generation++;
                if (status == ConnectionStatus.Closed) return;
                if (status == ConnectionStatus.Closing) otherIsClosing = true;
                else
                {
                    status = ConnectionStatus.Closing;
                    l = listener;
                    listener = null;
                    links = new List<Peer>(clients);
                    hadClients = clients.Count > 0;
                    clients.Clear();
                    if (server != null) links.Add(server);
                    server = null;
                    pend = pending;
                    pending = null;
                }
            }
            if (otherIsClosing)
            {
                // Another call is closing the link: just wait for it.
                if (wait) WaitUntilClosed();
                return;
            }
            if (l != null) l.Stop();
            foreach (Peer p in links) p.Close();
            if (pend != null) pend.Close();
            lock (sync) status = ConnectionStatus.Closed;

            if (hadClients) events.Post(RaiseClientsChanged);
            DisconnectedEventArgs e = new DisconnectedEventArgs(true);
            events.PostAndWait(() => RaiseDisconnected(e), wait);
        }

        public void Dispose()
        {
            if (disposed) return;
            Close(false);
            lock (sync)
            {
                disposed = true;
                subs.Clear();
            }
            events.Stop();
        }

        private void WaitUntilClosed()
        {
            for (int i = 0; i < 1000 && Status == ConnectionStatus.Closing; i++) Thread.Sleep(10);
        }

        private static void ParseUrl(string url, out string host, out int port)
        {
            Uri u = new Uri(url);
            host = u.Host.Trim('[', ']');
            port = u.Port;
        }

        private static IPAddress Resolve(string host)
        {
            IPAddress a;
            if (IPAddress.TryParse(host, out a)) return a;
            return Dns.GetHostAddresses(host).First(x => x.AddressFamily == AddressFamily.InterNetwork);
        }

        // A failed open or a lost link: raise Disconnected, then retry if a handler asked for it.
        private void Failed(int gen, bool final)
        {
            lock (sync)
            {
                if (generation != gen) return;
                status = ConnectionStatus.Closed;
            }
            DisconnectedEventArgs e = new DisconnectedEventArgs(false);
            events.Post(() =>
            {
                RaiseDisconnected(e);
                if (!final) RetryIfAsked(e, gen);
            });
        }

        // Runs on the event thread after every Disconnected handler has returned.
        private void RetryIfAsked(DisconnectedEventArgs e, int gen)
        {
            if (!e.Retry || e.RetryIntervals == null || e.RetryIntervals.Length == 0) return;
            TimeSpan[] plan = (TimeSpan[])e.RetryIntervals.Clone();
            lock (sync)
            {
                if (generation != gen || status != ConnectionStatus.Closed) return;
                status = ConnectionStatus.Reconnecting;
            }
            Thread t = new Thread(() =>
            {
                foreach (TimeSpan interval in plan)
                {
                    if (!SleepWhile(gen, interval)) return;
                    if (TryConnect(gen, null)) return;
                }
                Failed(gen, true);
            });
            t.IsBackground = true;
            t.Name = "SharedDictionary retry";
            t.Start();
        }

        private bool SleepWhile(int gen, TimeSpan span)
        {
            DateTime end = DateTime.UtcNow + span;
            while (DateTime.UtcNow < end)
            {
                lock (sync) if (generation != gen) return false;
                Thread.Sleep(20);
            }
            lock (sync) return generation == gen;
        }

        private void OpenHost(int gen)
        {
            TcpListener l;
            try
            {
                l = new TcpListener(Resolve(hostName), port);
                l.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine("SharedDictionary: cannot listen on " + Url + ": " + ex.Message);
                Failed(gen, false);
                return;
            }
            lock (sync)
            {
                if (generation != gen) { l.Stop(); return; }
                listener = l;
                status = ConnectionStatus.Open;
                events.Post(RaiseConnected);
            }
            Thread t = new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); }
                    catch (Exception) { return; } // stopped by Close
                    Thread h = new Thread(() => AcceptClient(gen, c));
                    h.IsBackground = true;
                    h.Start();
                }
            });
            t.IsBackground = true;
            t.Name = "SharedDictionary listener";
            t.Start();
        }

        // Host: a client says hello, gets the whole content first, then every later write.
        private void AcceptClient(int gen, TcpClient c)
        {
            try
            {
                c.NoDelay = true;
                c.ReceiveTimeout = HandshakeTimeoutMs;
                byte[] hello = Wire.ReadFrame(c.GetStream());
                if (hello == null || hello[0] != Wire.Hello) throw new IOException("no hello");
                Guid id = new Guid(hello.Skip(1).Take(16).ToArray());
                Peer p = new Peer(id, c);
                lock (sync)
                {
                    if (generation != gen || status != ConnectionStatus.Open) { c.Close(); return; }
                    p.Send(Wire.Build(Wire.Snapshot, w =>
                    {
                        w.Write(me.Id.ToByteArray());
                        w.Write(store.Count);
                        foreach (KeyValuePair<string, Slot> kv in store)
                        {
                            w.Write(kv.Key);
                            Wire.WriteBytes(w, kv.Value.Bytes);
                        }
                    }));
                    clients.Add(p);
                    p.Start(OnHostMessage, OnClientLost);
                    events.Post(RaiseClientsChanged);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SharedDictionary: client refused: " + ex.Message);
                c.Close();
            }
        }

        private void OnHostMessage(Peer from, byte[] frame)
        {
            Guid origin; string path; Slot slot;
            if (!Parse(frame, out origin, out path, out slot)) return;
            lock (sync)
            {
                if (!clients.Contains(from)) return;
                if (slot != null) ApplySet(path, slot, origin);
                else ApplyRemove(path, origin);
                Broadcast(frame, from);
            }
        }

        private void OnClientLost(Peer p)
        {
            lock (sync)
            {
                if (clients.Remove(p)) events.Post(RaiseClientsChanged);
            }
        }

        // Client: connect, say hello, take the host's content. True when done (or closed meanwhile).
        private bool TryConnect(int gen, ManualResetEventSlim openDone)
        {
            TcpClient c = new TcpClient();
            lock (sync)
            {
                if (generation != gen) { c.Close(); return true; }
                pending = c;
            }
            try
            {
                IAsyncResult ar = c.BeginConnect(Resolve(hostName), port, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeout)) throw new TimeoutException("connect timed out");
                c.EndConnect(ar);
                c.NoDelay = true;
                c.ReceiveTimeout = HandshakeTimeoutMs;
                NetworkStream s = c.GetStream();
                Wire.WriteFrame(s, Wire.Build(Wire.Hello, w => w.Write(me.Id.ToByteArray())));
                byte[] snap = Wire.ReadFrame(s);
                if (snap == null || snap[0] != Wire.Snapshot) throw new IOException("no snapshot");
                Guid hostId;
                List<KeyValuePair<string, Slot>> entries = new List<KeyValuePair<string, Slot>>();
                using (BinaryReader r = new BinaryReader(new MemoryStream(snap, 1, snap.Length - 1)))
                {
                    hostId = new Guid(r.ReadBytes(16));
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        string path = r.ReadString();
                        byte[] bytes = Wire.ReadBytes(r);
                        entries.Add(new KeyValuePair<string, Slot>(path, new Slot { Value = ValueCopy.FromBytes(bytes), Bytes = bytes }));
                    }
                }
                Peer p = new Peer(hostId, c);
                lock (sync)
                {
                    if (pending == c) pending = null;
                    if (generation != gen) { c.Close(); return true; }
                    server = p;
                    status = ConnectionStatus.Open;
                    // Connected first, so a subscription made in its handler sees the content arrive.
                    events.Post(RaiseConnected);
                    if (openDone != null) events.Post(() => openDone.Set());
                    HashSet<string> incoming = new HashSet<string>(entries.Select(x => x.Key));
                    foreach (string stale in store.Keys.Where(k => !incoming.Contains(k)).Reverse().ToList())
                    {
                        object old = store[stale].Value;
                        store.Remove(stale);
                        Notify(stale, old, SubscriptionNotification.ValueRemoved, hostId);
                    }
                    foreach (KeyValuePair<string, Slot> kv in entries)
                        ApplySet(kv.Key, kv.Value, hostId);
                    p.Start(OnClientMessage, OnServerLost);
                }
                return true;
            }
            catch (Exception ex)
            {
                lock (sync) if (pending == c) pending = null;
                c.Close();
                Console.WriteLine("SharedDictionary: cannot connect to " + Url + ": " + ex.Message);
                return false;
            }
        }

        private void OnClientMessage(Peer from, byte[] frame)
        {
            Guid origin; string path; Slot slot;
            if (!Parse(frame, out origin, out path, out slot)) return;
            lock (sync)
            {
                if (server != from) return;
                if (slot != null) ApplySet(path, slot, origin);
                else ApplyRemove(path, origin);
            }
        }

        private void OnServerLost(Peer p)
        {
            int gen;
            lock (sync)
            {
                if (server != p) return; // closed on purpose
                server = null;
                gen = generation;
            }
            Failed(gen, false);
        }

        // A Set gives its slot, a Remove gives a null slot and the pattern in path.
        private static bool Parse(byte[] frame, out Guid origin, out string path, out Slot slot)
        {
            origin = Guid.Empty; path = null; slot = null;
            try
            {
                using (BinaryReader r = new BinaryReader(new MemoryStream(frame, 1, frame.Length - 1)))
                {
                    origin = new Guid(r.ReadBytes(16));
                    path = r.ReadString();
                    if (frame[0] == Wire.Set)
                    {
                        byte[] bytes = Wire.ReadBytes(r);
                        slot = new Slot { Value = ValueCopy.FromBytes(bytes), Bytes = bytes };
                        return true;
                    }
                    return frame[0] == Wire.Remove;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SharedDictionary: dropped a message: " + ex.Message);
                return false;
            }
        }

        private void RaiseConnected()
        {
            EventHandler h = Connected;
            if (h != null) h(this, EventArgs.Empty);
        }

        private void RaiseDisconnected(DisconnectedEventArgs e)
        {
            EventHandler<DisconnectedEventArgs> h = Disconnected;
            if (h != null) h(this, e);
        }

        private void RaiseClientsChanged()
        {
            EventHandler h = ClientsChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        #endregion
    }
}
