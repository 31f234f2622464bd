// Stand-in for the outside GroupLab.Networking library, written from the project's calls:
// the pieces behind SharedDictionary (key patterns, value copies, the TCP framing, the event thread).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace GroupLab.Networking
{
    /// <summary>
    /// Keys are '/'-separated paths ("/a/b"). In a pattern a whole segment '*' matches one or more
    /// segments (so "/a/*" is every key below /a, not /a itself, and "/*" is every key) and a whole
    /// segment '?' matches exactly one. A pattern without either matches that one key.
    /// </summary>
    internal static class PathPattern
    {
        public static bool HasWildcard(string pattern)
        {
            return pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0;
        }

        public static bool Matches(string pattern, string path)
        {
            if (pattern == null || path == null) return false;
            if (!HasWildcard(pattern)) return pattern == path;
            return Match(Split(pattern), 0, Split(path), 0);
        }

        private static string[] Split(string s)
        {
            s = s.StartsWith("/") ? s.Substring(1) : s;
            return s.Length == 0 ? new string[0] : s.Split('/');
        }

        private static bool Match(string[] p, int i, string[] k, int j)
        {
            if (i == p.Length) return j == k.Length;
            if (p[i] == "*")
            {
                for (int n = j + 1; n <= k.Length; n++)
                    if (Match(p, i + 1, k, n)) return true;
                return false;
            }
            if (j == k.Length) return false;
            return (p[i] == "?" || p[i] == k[j]) && Match(p, i + 1, k, j + 1);
        }
    }

    /// <summary>Values cross the wire and are copied at the call by binary serialization.</summary>
    internal static class ValueCopy
    {
        public static byte[] ToBytes(object value)
        {
            if (value == null) return null;
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                return ms.ToArray();
            }
        }

        public static object FromBytes(byte[] bytes)
        {
            if (bytes == null) return null;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new LoadedAssemblyBinder();
                return bf.Deserialize(ms);
            }
        }

        /// <summary>Also finds types of assemblies loaded with LoadFrom (e.g. input modules).</summary>
        private class LoadedAssemblyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t != null) return t;
                string simple = new AssemblyName(assemblyName).Name;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.GetName().Name != simple) continue;
                    t = a.GetType(typeName);
                    if (t != null) return t;
                }
                return null;
            }
        }
    }

    /// <summary>Messages between dictionaries: a 4-byte length, then a kind byte and its fields.</summary>
    internal static class Wire
    {
        public const byte Hello = 1;     // client -> host: client id
        public const byte Snapshot = 2;  // host -> client: host id, every entry
        public const byte Set = 3;       // either way: originator id, path, value
        public const byte Remove = 4;    // either way: originator id, pattern

        public static void WriteFrame(Stream s, byte[] body)
        {
            byte[] len = BitConverter.GetBytes(body.Length);
            s.Write(len, 0, 4);
            s.Write(body, 0, body.Length);
            s.Flush();
        }

        /// <summary>Returns null at the end of the stream.</summary>
        public static byte[] ReadFrame(Stream s)
        {
            byte[] len = ReadExactly(s, 4);
            if (len == null) return null;
            int n = BitConverter.ToInt32(len, 0);
            if (n < 1 || n > 256 * 1024 * 1024) throw new IOException("bad frame length " + n);
            return ReadExactly(s, n);
        }

        private static byte[] ReadExactly(Stream s, int n)
        {
            byte[] buf = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = s.Read(buf, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return buf;
        }

        public static void WriteBytes(BinaryWriter w, byte[] b)
        {
            if (b == null) { w.Write(-1); return; }
            w.Write(b.Length);
            w.Write(b);
        }

        public static byte[] ReadBytes(BinaryReader r)
        {
            int n = r.ReadInt32();
            return n < 0 ? null : r.ReadBytes(n);
        }

        public static byte[] Build(byte kind, Action<BinaryWriter> fill)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write(kind);
                fill(w);
                w.Flush();
                return ms.ToArray();
            }
        }
    }

    /// <summary>One TCP link to another dictionary: a reader thread and a writer thread with its queue.</summary>
    internal sealed class Peer
    {
        public readonly Guid Id;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly BlockingCollection<byte[]> outbox = new BlockingCollection<byte[]>();
        private int closed;

        public Peer(Guid id, TcpClient client)
        {
            Id = id;
            this.client = client;
            stream = client.GetStream();
        }

        public int Pending { get { return outbox.Count; } }

        /// <summary>Starts the threads; onMessage gets each frame, onLost runs once when the link ends.</summary>
        public void Start(Action<Peer, byte[]> onMessage, Action<Peer> onLost)
        {
            client.ReceiveTimeout = 0;
            Thread writer = new Thread(() =>
            {
                try
                {
                    foreach (byte[] frame in outbox.GetConsumingEnumerable())
                        Wire.WriteFrame(stream, frame);
                }
                catch (Exception) { Close(); }
            });
            writer.IsBackground = true;
            writer.Name = "SharedDictionary writer";
            writer.Start();

            Thread reader = new Thread(() =>
            {
                try
                {
                    byte[] frame;
                    while ((frame = Wire.ReadFrame(stream)) != null)
                        onMessage(this, frame);
                }
                catch (Exception ex)
                {
                    if (Volatile.Read(ref closed) == 0) Console.WriteLine("SharedDictionary: link error: " + ex.Message);
                }
                Close();
                onLost(this);
            });
            reader.IsBackground = true;
            reader.Name = "SharedDictionary reader";
            reader.Start();
        }

        public void Send(byte[] frame)
        {
            try { if (Volatile.Read(ref closed) == 0) outbox.Add(frame); }
            catch (InvalidOperationException) { }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) != 0) return;
            outbox.CompleteAdding();
            try { client.Close(); } catch (Exception) { }
        }
    }

    /// <summary>The dictionary's one event thread: events and notifications run here, in order.</summary>
    internal sealed class EventThread
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        public EventThread()
        {
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "SharedDictionary events";
            thread.Start();
        }

        public bool IsCurrent { get { return Thread.CurrentThread == thread; } }

        public bool Post(Action a)
        {
            try { queue.Add(a); return true; } catch (InvalidOperationException) { return false; }
        }

        /// <summary>Posts and, unless called from this thread itself, waits until it has run.</summary>
        public void PostAndWait(Action a, bool wait)
        {
            if (!wait || IsCurrent) { Post(a); return; }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                if (Post(() => { try { a(); } finally { done.Set(); } })) done.Wait();
            }
        }

        public void Stop() { queue.CompleteAdding(); }

        private void Run()
        {
            foreach (Action a in queue.GetConsumingEnumerable())
            {
                try { a(); }
                catch (Exception ex) { Console.WriteLine("SharedDictionary: event handler threw: " + ex); }
            }
        }
    }
}
