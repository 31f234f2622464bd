/*
 * Tests for the key dictionary that a ProximityServerConnection host and a
 * ProximityClientConnection client share over the network. Each test takes a fresh port from
 * Net.FreePort. It starts the host before the client, except in the refused case, and records
 * events into a Log. It then asserts on the log, the connection flags and the keys each side
 * holds. Together the tests cover keys written before a client joins, later writes in both
 * directions, removal, a refused connection, repeated loss and return of the host, and a stop
 * while the link is still opening.
 */
using System;
using System.Linq;
using GroupLab.Networking;
using ProximityToolkit.Networking;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class DictionaryManagerTests
    {
        [Fact]
        public void AClientGetsTheHostsKeysAfterConnectedAndEveryWriteAfterThat()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection host = new ProximityServerConnection())
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                Log hostLog = new Log(), clientLog = new Log();
                host.ClientsChanged += (s, e) => hostLog.Add("clients " + host.ConnectedCount);
                // Both ends are started with true as the third argument. The asserts that follow
                // expect IsConnected to be set already when Start returns, unlike
                // AStopWhileOpeningClosesTheLink, which passes false and then has to poll.
                Assert.True(host.Start(Net.Ip, port, true));
                Assert.True(host.IsConnected);
                // "/before" is written while no client exists, so the client can only learn it
                // from the state the host sends when the client connects.
                host.AddKey("/before", "b");

                // As ProximityClientConnection does: subscribe in the Connected handler.
                client.Connected += (s, ip, p) => client.GetSubscription("/*", (o, e) => clientLog.Add(e));
                Assert.True(client.Start(Net.Ip, port, true));
                Assert.True(client.IsConnected);
                Assert.True(clientLog.Has("set /before = b"));
                Assert.True(hostLog.Has("clients 1"));

                // A whole Map is stored as one value, and the client reads the nested "id" from
                // its own copy through client["/space_a"].
                Map m = new Map();
                m.Add("id", "Thing");
                host.AddKey("/space_a", m);
                Assert.True(clientLog.Has("set /space_a = {id=Thing}"));
                Assert.Equal("Thing", ((Map)client["/space_a"])["id"]);

                // Writes also go from client to host. The host's copy is polled until it equals
                // the boxed 5, because no handler on the host side logs this write.
                client.UpdateKey("/fromclient", 5);
                Assert.True(Net.WaitFor(() => 5.Equals(host["/fromclient"])));

                host.RemoveKey("/space_a");
                Assert.True(clientLog.Has("removed /space_a"));

                // A client's own stop reaches the host, whose ClientsChanged handler then logs a
                // count of 0.
                client.Stop(true);
                Assert.True(hostLog.Has("clients 0"));
            }
        }

        [Fact]
        public void NoHostMeansConnectionRefused()
        {
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                Log log = new Log();
                client.ConnectionRefused += (s, e) => log.Add("refused");
                // Start still returns true with nothing listening on the port. The refusal is
                // reported only through ConnectionRefused, and afterward the client is neither
                // connected nor still connecting.
                Assert.True(client.Start(Net.Ip, Net.FreePort(), true));
                Assert.True(log.Has("refused"));
                Assert.False(client.IsConnected);
                Assert.False(client.IsConnecting);
            }
        }

        [Fact]
        public void ALostHostIsRetriedAndEachLossAndReturnIsReported()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection host = new ProximityServerConnection())
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                Log log = new Log();
                client.ConnectionLost += (s, e) => log.Add("lost");
                client.Reconnected += (s, e) => log.Add("reconnected");
                client.Disconnected += (s, e) => log.Add("disconnected");
                host.Start(Net.Ip, port, true);
                host.AddKey("/k", 1);
                client.Start(Net.Ip, port, true);

                // Two rounds show that recovery can repeat. The "lost" and "reconnected" counts
                // must equal the round number, so in round 2 the waits need exactly 2 of each,
                // meaning every loss and every return is reported once.
                for (int round = 1; round <= 2; round++)
                {
                    host.Stop(true);
                    Assert.True(Net.WaitFor(() => log.Count("lost") == round));
                    Assert.True(client.IsRetrying);
                    // The retry begins once every handler of the loss has returned.
                    Assert.True(Net.WaitFor(() => client.Dictionary.Status == ConnectionStatus.Reconnecting));
                    host.Start(Net.Ip, port, true);
                    host.AddKey("/k", round + 1);   // the retry (after 1 s) brings the host's state
                    Assert.True(Net.WaitFor(() => log.Count("reconnected") == round));
                    // "/k" becomes round + 1, first 2 and then 3, only through the state the
                    // restarted host hands over. The client keeps its subscription across the loss
                    // and does not write "/k" itself.
                    Assert.True(Net.WaitFor(() => (round + 1).Equals(client["/k"])));
                    Assert.True(client.IsConnected);
                }

                // A stop the user asks for ends retrying. It is reported as "disconnected", not
                // "lost", and leaves the dictionary Closed.
                client.Stop(true);
                Assert.True(log.Has("disconnected"));
                Assert.False(client.IsConnected);
                Assert.False(client.IsRetrying);
                Assert.Equal(ConnectionStatus.Closed, client.Dictionary.Status);
            }
        }

        [Fact]
        public void AStopWhileOpeningClosesTheLink()
        {
            int port = Net.FreePort();
            using (ProximityServerConnection host = new ProximityServerConnection())
            using (ProximityClientConnection client = new ProximityClientConnection())
            {
                host.Start(Net.Ip, port, true);
                // With false, Start returns without waiting for the link, so the Stop(false) below
                // lands while the link is still opening.
                client.Start(Net.Ip, port, false);
                client.Stop(false);
                // Both sides have to settle: the client closed, and the host holding no client.
                Assert.True(Net.WaitFor(() => client.Dictionary.Status == ConnectionStatus.Closed && host.ConnectedCount == 0));
                // After the sleep the same state is checked again. A connection that finished
                // after the stop and reopened the link or joined the host again would fail here.
                System.Threading.Thread.Sleep(200);
                Assert.Equal(ConnectionStatus.Closed, client.Dictionary.Status);
                Assert.Equal(0, host.ConnectedCount);
                Assert.False(client.IsConnected);
            }
        }
    }
}
