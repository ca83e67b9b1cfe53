using System;
using System.IO;
using System.Text;
using AppKit;
using Daldevel.Ipc.Server;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
	/// <summary>
	/// Start of the macOS client: Startup registers the services, tells a first launch, keeps a
	/// single instance, opens the local IPC pipe, then runs the application, whose delegate runs the
	/// launch phases.
	/// </summary>
	public abstract class BaseMacClient : BaseClient
	{
		public bool FirstLaunch { get; private set; }

		protected static void Startup<T>(string[] args) where T : BaseMacClient, new()
		{
			var client = new T();

			if (client.Initialize(args))
			{
				NSApplication.Main(args);
			}
		}

		/// <summary>
		/// Returns false when another instance took the arguments.
		/// </summary>
		private bool Initialize(string[] arguments)
		{
			Daldevel.RemoteDesktopManager.Services.Application.Initialise();

			OnRegisterServices();

			try
			{
				if (!Directory.Exists(FileManager.ApplicationHomeDirectory))
				{
					Directory.CreateDirectory(FileManager.ApplicationHomeDirectory);
				}

				// A first launch has no RemoteDesktopManager.* file in the home directory yet.
				FirstLaunch = Directory.GetFiles(FileManager.ApplicationHomeDirectory, "RemoteDesktopManager.*").Length < 1;
			}
			catch
			{
				FirstLaunch = false;
			}

			Daldevel.RemoteDesktopManager.Services.Application.PushClient(this);

			// In single-instance mode the arguments go to the running instance and the start stops.
			if (!OptionManager.Options.AllowMultiInstance)
			{
				InstanceManager.OneInstance = true;
				if (!InstanceManager.CheckInstance())
				{
					ApplicationManager.OpenOtherInstance(arguments);
					return false;
				}
			}

			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			try
			{
				IpcServerFactory.CreateLocalOnly<IRemoteDesktopManagerProxy>(new RDMProxy(), new NamedPipeIpcServerOptions("RDM.Communicator", true));
			}
			catch (Exception)
			{
			}

			return true;
		}

		protected virtual void OnRegisterServices()
		{
		}

		public override void Shutdown()
		{
			NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
		}
	}
}
