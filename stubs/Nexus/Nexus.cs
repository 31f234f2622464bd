// Stand-in for the Vicon Nexus motion-capture program (a device), so that the Vicon input module
// can run without one. It listens on 127.0.0.1 and answers the requests that the module's
// ViconConnection sends, with channel names and frames read from a data file:
//
//   mono Nexus.exe [datafile [port]]      (what is left out comes from Nexus.exe.config)
//
// Protocol (little-endian int32 and float64; a string is an int32 length and ASCII bytes). Each
// request is two int32s, the packet and 0. Packet 1 (info) is answered with 1, 1, the number of
// channels and one string per channel; packet 2 (data) with 2, 1, the number of values and the
// values of the next frame. Any other packet closes the connection. Every connection starts at
// the first frame, takes one frame per data request, and starts over after the last one.
//
// Data file: text lines; blank lines and lines starting with '#' are skipped.
//   channels        starts a channel set: one channel name per line, as it is sent, e.g.
//                   "Time 30fps <F>", "Pencil:Tip <P-X>" or "Pencil:Pencil <A-X>"
//   frames          the frames of that channel set follow: one per line, one number per channel,
//                   separated by spaces ("NaN" for a marker that is not seen)
// A later "channels" line starts a new channel set. An info request is answered with the set of
// the frame sent last, so a set with a different number of channels makes the module read the
// channels again. The labels the module reads: P-X, P-Y, P-Z for a marker's position; A-X, A-Y,
// A-Z for a segment's rotation as an angle-axis vector in radians (the rotation that takes room
// directions into the segment's axes) and T-X, T-Y, T-Z for the room position of its origin.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Nexus
{
    static class Program
    {
        static List<List<string>> sets = new List<List<string>>();
        static List<double[]> frames = new List<double[]>();
        static List<int> frameset = new List<int>();

        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["datafile"]);
            int port = int.Parse(args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["port"]);
            Read(file);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Nexus stand-in: {0} frames in {1} channel sets from {2}; listening on 127.0.0.1:{3}", frames.Count, sets.Count, file, port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Read(string file)
        {
            bool inframes = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#"))
                    continue;
                if (line == "channels")
                {
                    sets.Add(new List<string>());
                    inframes = false;
                }
                else if (line == "frames")
                    inframes = true;
                else if (!inframes)
                    sets[sets.Count - 1].Add(line);
                else
                {
                    frames.Add(Array.ConvertAll(line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries), s => double.Parse(s, CultureInfo.InvariantCulture)));
                    frameset.Add(sets.Count - 1);
                }
            }
        }

        static void Serve(TcpClient client)
        {
            int next = 0, set = frameset[0];
            byte[] request = new byte[8];
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    while (ReadFully(stream, request))
                    {
                        int packet = BitConverter.ToInt32(request, 0);
                        if (packet != 1 && packet != 2)
                            return;
                        MemoryStream reply = new MemoryStream();
                        Write(reply, BitConverter.GetBytes(packet));
                        Write(reply, BitConverter.GetBytes(1));
                        if (packet == 1)
                        {
                            Write(reply, BitConverter.GetBytes(sets[set].Count));
                            foreach (string channel in sets[set])
                            {
                                Write(reply, BitConverter.GetBytes(channel.Length));
                                Write(reply, Encoding.ASCII.GetBytes(channel));
                            }
                        }
                        else
                        {
                            set = frameset[next];
                            double[] frame = frames[next];
                            next = (next + 1) % frames.Count;
                            Write(reply, BitConverter.GetBytes(frame.Length));
                            foreach (double v in frame)
                                Write(reply, BitConverter.GetBytes(v));
                        }
                        stream.Write(reply.ToArray(), 0, (int)reply.Length);
                    }
                }
            }
            catch (IOException)
            {
                // The module went away; its next connection starts afresh.
            }
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    return false;
            return true;
        }

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
