using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

namespace ProximityToolkit.Networking
{
    /// <summary>
    /// A recording of dictionary traffic. While recording, DictionaryManager logs each write and removal
    /// here with its time (the value is copied at the call); the state the dictionary held when the
    /// recording began is kept as initial entries, replayed first. Playback raises PlaybackEvent for
    /// each entry at its recorded time (DictionaryManager writes it into the dictionary), once or in a
    /// loop, and the recording can be saved to and loaded from a .dat file.
    /// Recording and playback events are raised on the thread that called Begin*/End*; during playback
    /// PlaybackEvent and PlaybackFinished come on the UI thread when playback was started from one
    /// (the server's window updates its controls in them without marshalling), else on the playback thread.
    /// </summary>
    public class ProximitySession
    {
        public event EventHandler RecordingStarted;
        public event EventHandler RecordingStopped;
        public event EventHandler PlaybackStarted;
        public event EventHandler PlaybackFinished;
        public event SessionPlaybackHandler PlaybackEvent;

        private class Record
        {
            public TimeSpan Time;
            public string Key;
            public bool Removal;
            public byte[] Value;
        }

        private const string FileMagic = "ProximitySession";
        private const int FileVersion = 1;

        private readonly object sync = new object();
        private List<Record> initial = new List<Record>();
        private List<Record> entries = new List<Record>();
        private TimeSpan latest = TimeSpan.Zero;
        private TimeSpan resumedAt = TimeSpan.Zero;
        private readonly Stopwatch clock = new Stopwatch();
        private bool recording;
        private bool playing;
        private volatile bool loop;
        private int position;
        private int run; // bumped whenever a playback starts or ends; an older playback thread stops

        public bool IsRecording { get { lock (sync) return recording; } }
        public bool IsPlaying { get { lock (sync) return playing; } }

        /// <summary>How far the recording reaches in time; zero while it holds nothing.</summary>
        public TimeSpan LatestIndex { get { lock (sync) return latest; } }

        /// <summary>Recorded entries, the initial ones included.</summary>
        public int EntryCount { get { lock (sync) return initial.Count + entries.Count; } }

        /// <summary>How many entries of the current pass have been played (0..EntryCount).</summary>
        public int PlaybackPosition { get { lock (sync) return position; } }

        /// <summary>Whether playback starts over when it reaches the end.</summary>
        public bool PlayLoop { get { return loop; } set { loop = value; } }

        #region Recording

        /// <summary>Starts (or resumes, after what is already recorded) logging writes.</summary>
        public void BeginRecording()
        {
            lock (sync)
            {
                if (recording || playing) return;
                resumedAt = latest;
                clock.Reset();
                clock.Start();
                recording = true;
            }
            EventHandler h = RecordingStarted;
            if (h != null) h(this, EventArgs.Empty);
        }

        public void EndRecording()
        {
            lock (sync)
            {
                if (!recording) return;
                recording = false;
                clock.Stop();
                latest = Max(latest, resumedAt + clock.Elapsed);
            }
            EventHandler h = RecordingStopped;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>Logs a write of value at path, now.</summary>
        public void AddEntry(string path, object value)
        {
            byte[] copy = ToBytes(value);
            lock (sync)
            {
                if (!recording) return;
                TimeSpan t = resumedAt + clock.Elapsed;
                entries.Add(new Record { Time = t, Key = path, Value = copy });
                latest = Max(latest, t);
            }
        }

        /// <summary>Logs a removal of the keys that pattern matches, now.</summary>
        public void RemoveEntry(string pattern)
        {
            lock (sync)
            {
                if (!recording) return;
                TimeSpan t = resumedAt + clock.Elapsed;
                entries.Add(new Record { Time = t, Key = pattern, Removal = true });
                latest = Max(latest, t);
            }
        }

        /// <summary>Logs a key the dictionary already held when recording began; replayed first.</summary>
        public void AddInitialEntry(string path, object value)
        {
            byte[] copy = ToBytes(value);
            lock (sync) initial.Add(new Record { Time = TimeSpan.Zero, Key = path, Value = copy });
        }

        /// <summary>Drops everything recorded (ending recording or playback first).</summary>
        public void ClearData()
        {
            EndRecording();
            EndPlayback();
            lock (sync)
            {
                initial = new List<Record>();
                entries = new List<Record>();
                latest = TimeSpan.Zero;
                position = 0;
            }
        }

        #endregion

        #region Playback

        /// <summary>Replays the recording on a thread of its own, with its recorded timing.</summary>
        public void BeginPlayback()
        {
            Record[] script;
            TimeSpan length;
            int me;
            lock (sync)
            {
                if (playing || recording || initial.Count + entries.Count == 0) return;
                playing = true;
                position = 0;
                me = ++run;
                script = initial.Concat(entries).ToArray();
                length = latest;
            }
            SynchronizationContext ui = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
            EventHandler h = PlaybackStarted;
            if (h != null) h(this, EventArgs.Empty);

            Thread t = new Thread(() => Play(me, script, length, ui));
            t.IsBackground = true;
            t.Name = "ProximitySession playback";
            t.Start();
        }

        /// <summary>Stops playback and raises PlaybackFinished.</summary>
        public void EndPlayback()
        {
            lock (sync)
            {
                if (!playing) return;
                playing = false;
                run++;
            }
            EventHandler h = PlaybackFinished;
            if (h != null) h(this, EventArgs.Empty);
        }

        private void Play(int me, Record[] script, TimeSpan length, SynchronizationContext ui)
        {
            while (true)
            {
                Stopwatch pass = Stopwatch.StartNew();
                for (int i = 0; i < script.Length; i++)
                {
                    Record r = script[i];
                    if (!WaitUntil(me, r.Time, pass)) return;
                    object value = r.Removal ? null : FromBytes(r.Value);
                    int played = i + 1;
                    if (!OnUi(me, ui, () =>
                    {
                        lock (sync) position = played;
                        SessionPlaybackHandler h = PlaybackEvent;
                        if (h != null) h(this, r.Key, value, r.Removal);
                    })) return;
                }
                if (!loop) break;
                // A pass lasts as long as the recording did, then the next one starts from the top.
                if (!WaitUntil(me, length, pass)) return;
            }
            OnUi(me, ui, () => EndPlayback());
        }

        private bool Current(int me)
        {
            lock (sync) return playing && run == me;
        }

        private bool WaitUntil(int me, TimeSpan due, Stopwatch pass)
        {
            while (true)
            {
                if (!Current(me)) return false;
                TimeSpan left = due - pass.Elapsed;
                if (left <= TimeSpan.Zero) return true;
                Thread.Sleep((int)Math.Min(20, Math.Max(1, left.TotalMilliseconds)));
            }
        }

        // Runs the action on the UI thread if there is one, else here; false once playback has stopped.
        private bool OnUi(int me, SynchronizationContext ui, Action action)
        {
            Action guarded = () =>
            {
                if (!Current(me)) return;
                try { action(); }
                catch (Exception ex) { Console.WriteLine("ProximitySession: playback handler threw: " + ex); }
            };
            try
            {
                if (ui != null) ui.Send(_ => guarded(), null);
                else guarded();
            }
            catch (Exception ex)
            {
                // The UI thread is gone: stop quietly.
                Console.WriteLine("ProximitySession: playback stopped: " + ex.Message);
                lock (sync) if (run == me) { playing = false; run++; }
                return false;
            }
            return Current(me);
        }

        #endregion

        #region Files

        /// <summary>Writes the recording to a .dat file.</summary>
        public void SaveToFile(FileInfo file)
        {
            Record[] first, rest;
            TimeSpan length;
            lock (sync)
            {
                first = initial.ToArray();
                rest = entries.ToArray();
                length = latest;
            }
            using (FileStream fs = file.Open(FileMode.Create, FileAccess.Write))
            using (BinaryWriter w = new BinaryWriter(fs))
            {
                w.Write(FileMagic);
                w.Write(FileVersion);
                w.Write(length.Ticks);
                WriteRecords(w, first);
                WriteRecords(w, rest);
            }
        }

        /// <summary>Replaces the recording with a saved one; false (and nothing changed) if it cannot be read.</summary>
        public bool LoadFromFile(FileInfo file)
        {
            List<Record> first, rest;
            TimeSpan length;
            try
            {
                using (FileStream fs = file.OpenRead())
                using (BinaryReader r = new BinaryReader(fs))
                {
                    if (r.ReadString() != FileMagic || r.ReadInt32() != FileVersion) return false;
                    length = new TimeSpan(r.ReadInt64());
                    first = ReadRecords(r);
                    rest = ReadRecords(r);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProximitySession: cannot load " + file.FullName + ": " + ex.Message);
                return false;
            }
            EndRecording();
            EndPlayback();
            lock (sync)
            {
                initial = first;
                entries = rest;
                latest = length;
                position = 0;
            }
            return true;
        }

        private static void WriteRecords(BinaryWriter w, Record[] records)
        {
            w.Write(records.Length);
            foreach (Record r in records)
            {
                w.Write(r.Time.Ticks);
                w.Write(r.Key);
                w.Write(r.Removal);
                w.Write(r.Value == null ? -1 : r.Value.Length);
                if (r.Value != null) w.Write(r.Value);
            }
        }

        private static List<Record> ReadRecords(BinaryReader r)
        {
            int n = r.ReadInt32();
            List<Record> list = new List<Record>(n);
            for (int i = 0; i < n; i++)
            {
                Record rec = new Record();
                rec.Time = new TimeSpan(r.ReadInt64());
                rec.Key = r.ReadString();
                rec.Removal = r.ReadBoolean();
                int len = r.ReadInt32();
                rec.Value = len < 0 ? null : r.ReadBytes(len);
                if (rec.Value != null && rec.Value.Length != len) throw new EndOfStreamException();
                list.Add(rec);
            }
            return list;
        }

        #endregion

        #region Values

        private static TimeSpan Max(TimeSpan a, TimeSpan b) { return a > b ? a : b; }

        private static byte[] ToBytes(object value)
        {
            if (value == null) return null;
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                return ms.ToArray();
            }
        }

        private static object FromBytes(byte[] bytes)
        {
            if (bytes == null) return null;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new LoadedAssemblyBinder();
                return bf.Deserialize(ms);
            }
        }

        /// <summary>Also finds types of assemblies loaded with LoadFrom (input modules).</summary>
        private class LoadedAssemblyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t != null) return t;
                string simple = new AssemblyName(assemblyName).Name;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a.GetName().Name == simple && (t = a.GetType(typeName)) != null) return t;
                return null;
            }
        }

        #endregion
    }
}
