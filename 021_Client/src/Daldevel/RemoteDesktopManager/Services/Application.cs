using System;
using Client;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The running application: the client that started it, which also ends it.
	/// </summary>
	public static class Application
	{
		public static BaseClient Client { get; private set; }

		public static void Initialise()
		{
		}

		public static void PushClient(BaseClient client)
		{
			Client = client ?? throw new ArgumentNullException(nameof(client));
		}

		public static void Shutdown()
		{
			Client?.Shutdown();
		}
	}
}
