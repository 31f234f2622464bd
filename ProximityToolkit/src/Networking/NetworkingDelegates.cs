using GroupLab.Networking;
using ProximityToolkit.Presence;

namespace ProximityToolkit.Networking
{
    // Delegates the networking classes and their callers use (shapes fixed by DictionaryManager,
    // PresenceDataInput/Output, ProximityClientConnection and the server's frmMain).

    /// <summary>A link is up: a client reached ip:port, or a host listens on it.</summary>
    public delegate void DictionaryConnectedHandler(object sender, string ip, int port);

    public delegate void PresenceDataInputHandler(PresenceDataInput sender, SubscriptionEventArgs e);

    public delegate void PresenceDataOutputHandler(PresenceDataOutput sender);

    /// <summary>One recorded write (or removal, with value null) replayed by a session.</summary>
    public delegate void SessionPlaybackHandler(ProximitySession session, string key, object value, bool removal);

    /// <summary>A client's connection added or removed a space.</summary>
    public delegate void ClientProximitySpaceHandler(ProximitySpace space);
}
