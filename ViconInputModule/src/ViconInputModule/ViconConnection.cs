/*
 * Keeps a TCP session with a Vicon Nexus server and turns its request/reply protocol into .NET
 * events. Every request is two 32-bit integers, the packet kind and the request type. Every reply
 * starts with a two-integer header, then either a count-prefixed list of length-prefixed ASCII
 * strings (the schema of channel names) or a count-prefixed array of doubles (one data frame).
 * PollUpdates drives UpdateData, which fetches the schema when none is known or when a frame's
 * length differs from the last schema's length, and then raises SchemaReceived and DataReceived.
 * Connect, Disconnect and PollUpdates lock on the instance so that a poll and a connection change
 * do not interleave.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using ProximityToolkit.Presence;
using ViconInputModule.UI;
using System.ComponentModel.Design;

namespace ViconInputModule
{
    /// <summary>
    /// Thrown by UpdateSchema and UpdateData when there is no connection; PollUpdates catches it
    /// and returns false.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }

    /// <summary>
    /// Facilitates a connection to the Vicon Nexus.
    /// </summary>
    [System.ComponentModel.Description("Facilitates a connection to the Vicon Nexus.")]
    public class ViconConnection : Data.IViconDataSource
    {
        const int intBits = 32;
        /// <summary>
        /// Bytes read from the wire for each value: four per integer and eight per double, in the
        /// byte order BitConverter uses on this machine.
        /// </summary>
        const int intBytes = 4;
        const int doubleBytes = 8;
        const int minpollinterval = 10;

        #region Public Events

        /// <summary>
        /// Occurs when a connection to the Nexus is established.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a connection to the Nexus is established.")]
        public event EventHandler Connected;

        /// <summary>
        /// Occurs if a connection to the Nexus is rejected.
        /// </summary>
        [System.ComponentModel.Description("Occurs if a connection to the Nexus is rejected.")]
        public event ConnectionProblemHandler ConnectionFailed;

        /// <summary>
        /// Occurs if an existing connection to the Nexus is dropped.
        /// </summary>
        [System.ComponentModel.Description("Occurs if an existing connection to the Nexus is dropped.")]
        public event ConnectionProblemHandler ConnectionDropped;

        /// <summary>
        /// Occurs when the connection to the Nexus is terminated.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the connection to the Nexus is terminated.")]
        public event EventHandler Disconnected;

        /// <summary>
        /// Occurs when the Nexus data is updated.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the Nexus data is updated.")]
        public event Data.ViconDataNotifyHandler DataReceived;

        /// <summary>
        /// Occurs when the Nexus channel information is updated.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the Nexus channel information is updated.")]
        public event Data.ViconSchemaNotifyHandler SchemaReceived;

        #endregion

        #region Private Data

        /// <summary>
        /// The default target is the loopback address on port 800. The IP and Port setters refuse
        /// changes while connected, so a new target takes effect only at the next Connect.
        /// </summary>
        private IPAddress ip = IPAddress.Parse("127.0.0.1");
        private int port = 800;

        private TcpClient clientSocket;
        private NetworkStream netIoStream = null;
        private bool connected;

        /// <summary>
        /// Holds the schema length, which every data frame is compared against. -1 means the schema
        /// must be fetched before the next data read. 0 makes any non-empty frame mismatch.
        /// Example: after a schema of 12 names, a frame of 12 doubles passes straight to
        /// DataReceived, while a frame of 13 triggers a schema refetch first.
        /// </summary>
        private int lastdatalength = -1;

        #endregion

        #region Public Getters and Setters

        /// <summary>
        /// Gets a value of true if the ViconManager object is connected to the Vicon Nexus. Otherwise it returns false.
        /// </summary>
        [System.ComponentModel.Description("Gets a value of true if the ViconManager object is connected to the Vicon Nexus. Otherwise it returns false.")]
        public bool IsConnected
        {
            // Reports the flag set by Connect or Reconnect and cleared by Disconnect or a failed
            // send; the socket itself is not queried here.
            get { return connected; }
        }

        /// <summary>
        /// Gets or sets the target IP address of the Nexus.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the target IP address of the Nexus.")]
        public IPAddress IP
        {
            get { return ip; }
            set
            {
                if (IsConnected)
                    throw new Exception("You cannot set the IP while the ViconConnection is connected.");
                ip = value;
            }
        }

        /// <summary>
        /// Gets or sets the target port of the Nexus.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the target port of the Nexus.")]
        public int Port
        {
            get { return port; }
            set 
            {
                if (IsConnected)
                    throw new Exception("You cannot set the port while the ViconConnection is connected.");
                port = value; 
            }
        }

        #endregion

        #region Public Update Controls

        /// <summary>
        /// Used to manually poll the Nexus for updated data. Will throw an exception if AutoPollingEnabled is set to true.
        /// </summary>
        [System.ComponentModel.Description("Used to manually poll the Nexus for updated data. Will throw an exception if AutoPollingEnabled is set to true.")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool PollUpdates()
        {
            // Synchronized, as Connect and Disconnect are: a refresh on the UI thread waits for the
            // poll under way instead of closing or replacing its stream.
            // Only a missing connection is turned into false. Protocol errors thrown further down
            // still reach the caller.
            try
            {
                // Passes true as the notify argument to DataReceived handlers for manual polls.
                UpdateData(true);
                return true;
            }
            catch (NotConnectedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Requests a schema update on receipt of the next data frame.
        /// </summary>
        [System.ComponentModel.Description("Requests a schema update on receipt of the next data frame.")]
        public void RequestSchemaUpdate()
        {
            // Sets 0 rather than -1, so no schema is fetched before the next read. That frame's
            // length then differs from 0, and the schema is fetched after the data arrives but
            // before DataReceived is raised.
            lastdatalength = 0;
        }
        
        private void UpdateSchema()
        {
            if (!IsConnected)
                throw new NotConnectedException("Cannot update schema - the ViconConnection is not connected.");

            // Returns null when not connected or when the server answered with EClose and a
            // Reconnect was attempted.
            var schema = GetViconSchema();

            // Was there an error?
            if (schema == null)
            {
                // Resetting to -1 makes the next UpdateData fetch the schema before reading data.
                lastdatalength = -1;
                return;
            }

            // Trigger the event.
            lastdatalength = schema.Length;
            if (SchemaReceived != null)
                SchemaReceived(schema);
        }

        /// <summary>
        /// Runs in this order: schema if unknown, then the data frame, then the schema again if the
        /// lengths differ, then DataReceived. The event is raised even if the refetched schema
        /// still does not match the frame.
        /// </summary>
        private void UpdateData(bool notify)
        {
            if (!IsConnected)
                throw new NotConnectedException("Cannot update data - the ViconConnection is not connected.");
            
            // Does a schema update need to occur?
            if (lastdatalength < 0)
                UpdateSchema();

            // Get the data
            var data = GetViconData();
            // Null means the reply was EClose and Reconnect already ran, so no event fires this
            // cycle.
            if (data == null)
                return;

            // Does the data stream length not match the channel array?
            if (data.Length != lastdatalength)
                UpdateSchema();

            // Notify a listener it's occured.
            if (DataReceived != null)
                DataReceived(data, notify);
        }
    
        #endregion

        #region Public Connect/Disconnect

        /// <summary>
        /// Attempts to ensure a connection is present before proceeding.
        /// </summary>
        [System.ComponentModel.Description("Attempts to ensure a connection is present before proceeding.")]
        public bool WaitForConnection(bool showdialog)
        {
            // Wait for a connection now...
            if (!showdialog)
                Connect();
            // With showdialog false, a silent Connect runs first; if it succeeds, the loop is
            // skipped. Otherwise the dialog is shown repeatedly. OK with a live connection returns
            // true, and OK without one offers Retry/Cancel. Cancelling either box returns false.
            while (!IsConnected)
            {
                if (ShowConnectionDialog() == DialogResult.OK)
                {
                    if (IsConnected)
                        return true;
                    else if (MessageBox.Show("Could not connect to the Vicon Nexus.", "Connection Failed", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Called to attempt a connection to the Nexus using the specified IP and Port.
        /// </summary>
        [System.ComponentModel.Description("Called to attempt a connection to the Nexus using the specified IP and Port.")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Connect()
        {
            if (IsConnected)
                return true;

            try
            {
                // Connects synchronously and throws SocketException on failure, which is reported
                // below.
                clientSocket = new TcpClient(ip.ToString(), port);
                netIoStream = clientSocket.GetStream();

                // The flag is set before Connected is raised, so handlers already see IsConnected
                // as true.
                connected = clientSocket.Connected;
                if (Connected != null)
                    Connected(null, new EventArgs());
            }
            catch(SocketException expt)
            {
                // Only two Winsock codes get a named message, and every other code is printed as a
                // number. In each case the failure is reported through ConnectionFailed and the
                // false return, not thrown.
                switch (expt.ErrorCode)
                {
                    case 10050:
                        Console.WriteLine(GetType().ToString() + ".Connect(): Network is down.");
                        break;
                    case 10051:
                        Console.WriteLine(GetType().ToString() + ".Connect(): Network is unreachable.");
                        break;
                    default:
                        Console.WriteLine(GetType().ToString() + ".Connect(): Socket Error Code: " + expt.ErrorCode);
                        break;
                }

                connected = false;
                if (ConnectionFailed != null)
                    ConnectionFailed(this, expt);
            }

            return connected;
        }

        /// <summary>
        /// Called to terminate an existing connection to the Nexus.
        /// </summary>
        [System.ComponentModel.Description("Called to terminate an existing connection to the Nexus.")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Disconnect()
        {
            // Calling this while disconnected only logs; Disconnected is not raised.
            if (!IsConnected)
            {
                Console.WriteLine(GetType().ToString() + ".Disconnect(): Cannot close vicon because not conected.");
                return;
            }

            try
            {
                netIoStream.Close();
                clientSocket.Close();
                netIoStream = null;
                clientSocket = null;
            }
            catch (System.IO.IOException ex)
            {
                // It does happen often!
                System.Console.WriteLine(ex.StackTrace);
            }
            // Clears the cached schema length, so the first poll after a later Connect fetches the
            // schema first.
            lastdatalength = -1;
            connected = false;

            if (Disconnected != null)
                Disconnected(null, new EventArgs());
        }

        /// <summary>
        /// Does nothing and returns false unless currently connected. It is reached from
        /// GetViconSchema and GetViconData during a poll, which already holds the instance lock. A
        /// successful reopen raises no Connected event, and a failure raises ConnectionDropped.
        /// </summary>
        public bool Reconnect()
        {
            if (!IsConnected)
                return false;

            // Close the Existing Connection
            try
            {
                netIoStream.Close();
                clientSocket.Close();
                netIoStream = null;
                clientSocket = null;
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            // The new socket may serve a different schema, so it is fetched again on the next
            // poll.
            lastdatalength = -1;
            connected = false;

            
            try
            {
                clientSocket = new TcpClient(ip.ToString(), port);
                netIoStream = clientSocket.GetStream();
                connected = clientSocket.Connected;
            }
            catch (SocketException ex)
            {
                connected = false;
                if (ConnectionDropped != null)
                    ConnectionDropped(this, ex);
            }
            return connected;
        }

        #endregion

        #region Raw Data Access

        /// <summary>
        /// These numeric values are sent and compared as 32-bit integers on the wire, so they must
        /// match the server's codes.
        /// </summary>
        enum EType {
            ERequest = 0,
            EReply = 1
        };

        /// <summary>
        /// Packet kinds share the same wire encoding. EClose is 0, which is also what a zero-filled
        /// header reads as after the stream ends.
        /// </summary>
        enum EPacket
        {
            EClose = 0,
            EInfo = 1,
            EData = 2,
            EStreamOn = 3,
            EStreamOff = 4
        };

        /// <summary>
        /// A request is eight bytes. For example, EData produces the integers 2 then 0.
        /// </summary>
        private void SendPacket(EPacket packet) {
            SendInt((int)packet);
            SendInt((int)EType.ERequest);
        }

        /// <summary>
        /// A write failure is logged, not thrown. ConnectionDropped fires only when the socket
        /// reports it is closed while the flag still says connected, and the flag is cleared so
        /// later failed sends do not raise it again.
        /// </summary>
        private void SendBytes(byte[] buffer, int size)
        {
            try
            {
                netIoStream.Write(buffer, 0, size);
                netIoStream.Flush();
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine(GetType().ToString() + ".SendPacket(): " + e.StackTrace + "\n" + e.StackTrace);
                if (!clientSocket.Connected && connected)
                {
                    connected = false;
                    if (ConnectionDropped != null)
                        ConnectionDropped(this, e);
                }
            }
        }

        /// <summary>
        /// Always returns an array of count bytes. After an early end of stream or an IOException,
        /// the unread tail stays zero. GetReplyHeader then reads kind 0 (EClose) and the callers
        /// call Reconnect.
        /// </summary>
        private byte[] GetBytes(int count) {

            // Get from the Nexus
            byte[] data = new byte[count];
            try
            {
                int read = 0;
                while (read < count)
                {
                    int n = netIoStream.Read(data, read, count - read);
                    if (n <= 0)
                        break;
                    read += n;
                }
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine(GetType().ToString() + ".GetBytes(): " + e.StackTrace + "\n" + e.StackTrace);
            }

            return data;
        }

        /// <summary>
        /// Returns the number of bytes actually read, which callers compare with count to detect a
        /// short read.
        /// </summary>
        private int ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            try
            {
                while (read < count)
                {
                    int n = netIoStream.Read(buffer, read, count - read);
                    if (n <= 0)
                        break;
                    read += n;
                }
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine(GetType().ToString() + ".ReadFully(): " + e.StackTrace + "\n" + e.StackTrace);
            }
            return read;
        }

        /// <summary>
        /// Reads a four-byte length, then that many ASCII bytes. It returns null only if the length
        /// itself cannot be read; a body cut short yields the partial text. Reading in chunks of at
        /// most 4096 avoids allocating a huge declared length up front. For example, a size of
        /// 10000 reads 4096, 4096, then 1808.
        /// </summary>
        private String ReadString()
        {
            byte[] sizeBytes = new byte[intBytes];
            if (ReadFully(sizeBytes, intBytes) < intBytes)
                return null;

            int size = BitConverter.ToInt32(sizeBytes, 0);
            if (size < 0)
                throw new Exception("Invalid string length received: " + size);

            var received = new System.IO.MemoryStream();
            byte[] chunk = new byte[Math.Min(size, 4096)];
            int remaining = size;
            while (remaining > 0)
            {
                int wanted = Math.Min(remaining, chunk.Length);
                int n = ReadFully(chunk, wanted);
                received.Write(chunk, 0, n);
                if (n < wanted)
                    break;
                remaining -= n;
            }

            // ASCII decoding in .NET replaces any byte above 127 with '?'.
            String theString = System.Text.Encoding.ASCII.GetString(received.ToArray());

            Console.WriteLine("Received String: " + theString);

            return theString;
        }

        void SendInt(int data)
        {
            byte[] temp = BitConverter.GetBytes(data);
            SendBytes(temp, temp.Length);
        }

        /// <summary>
        /// The pre-allocated array is replaced by GetBytes' result, so a short read yields zero in
        /// the missing bytes.
        /// </summary>
        int GetInt() {
            byte[] data = new byte[intBytes];
            
            data = GetBytes(intBytes);
            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// Maps an unreadable string to empty text for the fallback branches that only log or throw
        /// it.
        /// </summary>
        String GetString() {
            return ReadString() ?? String.Empty;
        }

        double GetDouble() {
            byte[] data = new byte[doubleBytes];
            data = GetBytes(doubleBytes);

            return BitConverter.ToDouble(data, 0);
        }

        /// <summary>
        /// Enum.Parse accepts any integer text, even values the enum does not define, so an unknown
        /// kind reaches the callers' default branch. A mismatch is only logged, and callers switch
        /// on the kind actually received.
        /// </summary>
        EPacket GetReplyHeader(EPacket packetType) {

            EPacket gotPacketType = (ViconConnection.EPacket)Enum.Parse(typeof(EPacket), GetInt() + "");
            EType gotType = (ViconConnection.EType)Enum.Parse(typeof(EType), GetInt() + "");
            if (gotPacketType != packetType) {
                Console.WriteLine("Vicon: Error in reply header.gotPacketType - " + gotPacketType);
            } else if (gotType != EType.EReply) {
                Console.WriteLine("Vicon: Error in reply header.gotType - " + gotType);
            }
            return gotPacketType;
        }

        /// <summary>
        /// Reads a count, then that many strings, and stops early if a string's length cannot be
        /// read. A negative count throws instead.
        /// </summary>
        string[] GetInfoPacket() {
            int size = GetInt();
            if (size < 0)
                throw new Exception("Invalid info packet length received: " + size);

            List<string> stringBuffer = new List<string>();
            for (int i = 0; i < size; i++) {
                string s = ReadString();
                if (s == null)
                    break;
                stringBuffer.Add(s);
            }
            return stringBuffer.ToArray();
        }

        /// <summary>
        /// A negative count throws, because no frame can have fewer than zero values.
        /// </summary>
        double[] GetDataPacket() {
            // The count is the number of 8-byte doubles that follow. If the stream ends early, a
            // shorter array is returned, and UpdateData then sees a length mismatch.
            int count = GetInt();
            if (count < 0)
                throw new Exception("Invalid data packet length received: " + count);

            List<double> doubleBuffer = new List<double>();
            byte[] data = new byte[doubleBytes];
            for (int i = 0; i < count; i++) {
                if (ReadFully(data, doubleBytes) < doubleBytes)
                    break;
                doubleBuffer.Add(BitConverter.ToDouble(data, 0));
            }
            return doubleBuffer.ToArray();
        }

        /// <summary>
        /// Any reply kind not listed here is read as a single string and returned as a one-element
        /// schema, so lastdatalength becomes 1.
        /// </summary>
        string[] GetViconSchema() {
            if (!IsConnected)
                return null;

            SendPacket(EPacket.EInfo);

            switch (GetReplyHeader(EPacket.EInfo))
            {
                case EPacket.EData:
                    throw new Exception("Unexpected EData packet received.");
                case EPacket.EInfo:
                    return GetInfoPacket();
                case EPacket.EClose:
                    Reconnect();
                    return null;
                default:
                    return new string[] { GetString() };
            }
        }

        /// <summary>
        /// An EClose reply triggers Reconnect and returns null. An unknown kind has its trailing
        /// string read, then throws, and that exception reaches PollUpdates' caller.
        /// </summary>
        double[] GetViconData()
        {
            if (!IsConnected)
                return null;

            SendPacket(EPacket.EData);
            switch (GetReplyHeader(EPacket.EData))
            {
                case EPacket.EData:
                    return GetDataPacket();
                case EPacket.EInfo:
                    throw new Exception("Unexpected EInfo packet received.");
                case EPacket.EClose:
                    Reconnect();
                    return null;
                default:
                    string what = GetString();
                    throw new System.Exception("Unexpected string received: " + what);
            }
        }
        
        #endregion

        #region Utility Functions

        /// <summary>
        /// Shows the current connection dialog box.
        /// </summary>
        public DialogResult ShowConnectionDialog()
        {
            // Passes this connection with no preset IP and port 0. ShowDialog is modal and blocks
            // until the dialog closes.
            ConnectionDialog d = new ConnectionDialog(this, null, 0, true);
            return d.ShowDialog();
        }

        /// <summary>
        /// Shows the current connection dialog box with the specified IP address.
        /// </summary>
        public DialogResult ShowConnectionDialog(IPAddress useip)
        {
            ConnectionDialog d = new ConnectionDialog(this, useip, 0, true);
            return d.ShowDialog();
        }

        /// <summary>
        /// Shows the current connection dialog box with the specified IP and ports.
        /// </summary>
        public DialogResult ShowConnectionDialog(IPAddress useip, int useport)
        {
            ConnectionDialog d = new ConnectionDialog(this, useip, useport, true);
            return d.ShowDialog();
        }
        #endregion
    }

}
