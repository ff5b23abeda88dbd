// Stand-in for Unity's UNet NetworkServer: this single-player game never starts a server.
namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		/// <summary>True while a server runs; nothing starts one here.</summary>
		public static bool active
		{
			get { return false; }
		}
	}
}
