using System;
using System.Collections.Generic;

namespace ProximityToolkit
{
    /// <summary>
    /// A value that keeps its last Depth samples, oldest first; setting Value appends a sample.
    /// </summary>
    public class HistoryProperty<T>
    {
        public List<T> history = new List<T>();
        private int depth = 2;
        private DateTime lastupdate = DateTime.Now;
        private TimeSpan decaylimit = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The newest sample; throws while the history is empty.
        /// </summary>
        public T Value
        {
            get { return history[history.Count - 1]; }
            set
            {
                history.Add(value);
                Trim();
                lastupdate = DateTime.Now;
            }
        }

        public int Count
        {
            get { return history.Count; }
        }

        public int Depth
        {
            get { return depth; }
            set
            {
                depth = Math.Max(1, value);
                Trim();
            }
        }

        /// <summary>
        /// The sample at the index, oldest = 0, newest = Count - 1.
        /// </summary>
        public T this[int index]
        {
            get { return history[index]; }
        }

        private void Trim()
        {
            if (history.Count > depth) history.RemoveRange(0, history.Count - depth);
        }

        /// <summary>
        /// 1 right after a sample, falling to 0 as DecayTime reaches DecayLimit.
        /// </summary>
        public float Certainty
        {
            get { return (float)Math.Max(0, 1 - DecayTime.TotalMilliseconds / decaylimit.TotalMilliseconds); }
        }

        public TimeSpan DecayLimit
        {
            get { return decaylimit; }
            set { decaylimit = value; }
        }

        /// <summary>
        /// The time since the last sample.
        /// </summary>
        public TimeSpan DecayTime
        {
            get { return DateTime.Now - lastupdate; }
        }

        /// <summary>
        /// Forgets the samples once they are older than DecayLimit.
        /// </summary>
        public void DecayUpdate()
        {
            if (DecayTime >= decaylimit) history.Clear();
        }
    }
}
