namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The message boxes the licence pages read from Kernel (Kernel.MessageBoxService.Information, .Error): the UI
	/// service's messages, as a static extension member since the core's Kernel cannot name them.
	/// </summary>
	internal static class KernelMessageBoxServices
	{
		extension(Kernel)
		{
			public static KernelMessageBoxService MessageBoxService => KernelMessageBoxService.Instance;
		}
	}

	internal sealed class KernelMessageBoxService
	{
		internal static readonly KernelMessageBoxService Instance = new KernelMessageBoxService();

		private KernelMessageBoxService()
		{
		}

		public void Information(string message) => Kernel.UIService.ShowMessage(message);

		public void Error(string message) => Kernel.UIService.ShowErrorMessage(message);
	}
}
