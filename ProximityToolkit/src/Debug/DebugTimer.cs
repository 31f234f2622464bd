/*
 * Measures named intervals for debugging by keeping one start time per name in a static dictionary
 * shared by every caller. Start records or overwrites a start time. Tick reports the time since
 * the last start or tick and restarts it. Stop reports the time and forgets the name, and ClearAll
 * drops all names. Each method is marked Conditional on DEBUG, so calls from code built without
 * that symbol are removed and have no effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace ProximityToolkit.Debug
{
    /// <summary>
    /// Used for measuring time intervals.
    /// </summary>
    [Description("Used for measuring time intervals.")]
    public class DebugTimer
    {
        /// <summary>
        /// Keyed by timer name. An entry exists only between Start and either Stop or ClearAll.
        /// </summary>
        private static Dictionary<string, DateTime> timers = new Dictionary<string, DateTime>();

        [Description("Begins a timer by recording the start time.")]
        [Conditional("DEBUG")]
        public static void Start(string name, bool verbose)
        {
            DateTime now = DateTime.Now;
            // Starting a name that is already running restarts it instead of throwing on a
            // duplicate key.
            if (timers.ContainsKey(name))
            {
                timers[name] = now;
            }
            else
            {
                timers.Add(name, now);
            }
            if (verbose) { Console.WriteLine("<<START: \"" + name + "\" at " + now.ToString("HH:mm:ss")); }
        }

        [Conditional("DEBUG")]
        [Description("Stops a timer and calculates elapsed time.")]
        public static void Stop(string name, bool verbose)
        {
            DateTime now = DateTime.Now;
            // Unknown or already stopped names are ignored silently.
            if (!timers.ContainsKey(name)) { return; }
            TimeSpan diff = now.Subtract(timers[name]);
            timers.Remove(name);
            if (verbose) { Console.WriteLine(">>STOP: \"" + name + "\" at " + now.ToString("HH:mm:ss") + " (" + diff.TotalMilliseconds + "ms)"); }
        }

        [Description("Gets elapsed time and resets timer.")]
        [Conditional("DEBUG")]
        public static void Tick(string name, bool verbose)
        {
            DateTime now = DateTime.Now;
            if (!timers.ContainsKey(name)) { return; }
            TimeSpan diff = now.Subtract(timers[name]);
            // Resetting the start makes each tick measure only the time since the previous one.
            timers[name] = now;
            if (verbose) { Console.WriteLine("==TICK: \"" + name + "\" at " + now.ToString("HH:mm:ss") + " (" + diff.TotalMilliseconds + "ms)"); }
        }

        [Description("Gets elapsed time and resets timer.")]
        [Conditional("DEBUG")]
        public static void Tick(string name, bool verbose, float thresh, string threshmsg)
        {
            DateTime now = DateTime.Now;
            if (!timers.ContainsKey(name)) { return; }
            TimeSpan diff = now.Subtract(timers[name]);
            timers[name] = now;
            // Prints when verbose is set or when the interval reaches thresh. With thresh 16 and
            // 20 ms elapsed, it prints and appends threshmsg even if verbose is false.
            if (verbose || diff.TotalMilliseconds >= thresh)
            {
                string tmp = "==TICK: \"" + name + "\" at " + now.ToString("HH:mm:ss") + " (" + diff.TotalMilliseconds + "ms)";
                if (diff.TotalMilliseconds >= thresh) { tmp += " - " + threshmsg; }
                Console.WriteLine(tmp);
            }
        }

        [Conditional("DEBUG")]
        [Description("Stops all timers.")]
        public static void ClearAll(bool verbose)
        {
            timers.Clear();
            if (verbose) { Console.WriteLine("----------"); }
        }
    }
}
