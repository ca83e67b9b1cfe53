using Daldevel.Ipc.Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Hands a start's arguments to the instance already running (single-instance mode): that instance
	/// serves IRemoteDesktopManagerProxy on the local pipe its start opened (BaseMacClient, BaseLinuxClient).
	/// </summary>
	internal static class ApplicationManagerOtherInstance
	{
		private const string PipeName = "RDM.Communicator";

		extension(ApplicationManager)
		{
			/// <summary>
			/// With arguments the running instance opens them; without, it is brought forward.
			/// </summary>
			public static void OpenOtherInstance(string[] arguments)
			{
				if (arguments != null && arguments.Length > 0)
				{
					NamedPipeIpcClient.Invoke(PipeName, nameof(IRemoteDesktopManagerProxy.Open), new object[] { arguments });
				}
				else
				{
					NamedPipeIpcClient.Invoke(PipeName, nameof(IRemoteDesktopManagerProxy.Open), new object[0]);
				}
			}
		}
	}
}
