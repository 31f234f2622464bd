using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GroupLab.Networking;
using ProximityToolkit.Networking;

namespace ProximityToolkit.Tests
{
    internal static class Net
    {
        public const string Ip = "127.0.0.1";

        /// <summary>A loopback port that is free now.</summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Polls until the condition holds, at most the given seconds.</summary>
        public static bool WaitFor(Func<bool> condition, double seconds = 5)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                if (condition()) return true;
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>Like WaitFor, handling this thread's window messages while it waits.</summary>
        public static bool Pump(Func<bool> condition, double seconds = 5)
        {
            return WaitFor(() => { Application.DoEvents(); return condition(); }, seconds);
        }

        /// <summary>The value of an object's private field, for looking at a window's parts.</summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }
    }

    /// <summary>Collects what a subscription or an event sees, for checking from the test thread.</summary>
    internal class Log
    {
        private readonly List<string> lines = new List<string>();

        public void Add(string line) { lock (lines) lines.Add(line); }

        public void Add(SubscriptionEventArgs e)
        {
            Add((e.Reason == SubscriptionNotification.ValueRemoved ? "removed " : "set ") + e.Path
                + (e.Reason == SubscriptionNotification.ValueRemoved ? "" : " = " + (e.Value == null ? "null" : e.Value.ToString())));
        }

        public string[] Lines { get { lock (lines) return lines.ToArray(); } }

        public bool Has(string line, double seconds = 5) { return Net.WaitFor(() => Lines.Contains(line), seconds); }

        public int Count(string line) { return Lines.Count(l => l == line); }
    }
}
