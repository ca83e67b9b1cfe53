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

		/// <summary>
		/// The Linux client calls it once its services are registered and the client is pushed;
		/// the start then opens the main window and runs GTK's loop.
		/// </summary>
		public static void Run()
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
