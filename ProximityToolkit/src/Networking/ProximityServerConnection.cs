using ProximityToolkit.Presence;

namespace ProximityToolkit.Networking {
	/// <summary>
	/// The server's connection: it hosts the shared dictionary on the ip:port it is started with,
	/// and writes its space there for the clients to mirror.
	/// </summary>
	[System.ComponentModel.Description("Hosts the SharedDictionary and publishes the server's ProximitySpace.")]
	public class ProximityServerConnection : DictionaryManager {
		private ProximitySpace space = new ProximitySpace();

		public ProximityServerConnection() {
			sd.IsHost = true;
			space.AddToSD(this);
		}

		[System.ComponentModel.Description("Returns the space the server publishes.")]
		public ProximitySpace Space { get { return space; } }

		public override void Dispose() {
			space.Dispose();
			base.Dispose();
		}
	}
}
