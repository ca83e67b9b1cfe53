using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The options that take effect only after a restart, as they stand at one moment: the preferences window takes
	/// a snapshot when it opens and compares it with the current values when it closes.
	/// </summary>
	public sealed class RestartOptions
	{
		private readonly string currentLanguage;
		private readonly bool supportsAutomaticGraphicsSwitching;

		private RestartOptions(string currentLanguage, bool supportsAutomaticGraphicsSwitching)
		{
			this.currentLanguage = currentLanguage ?? string.Empty;
			this.supportsAutomaticGraphicsSwitching = supportsAutomaticGraphicsSwitching;
		}

		public static RestartOptions Current => new RestartOptions(OptionManager.Options.CurrentLanguage, OptionManager.Options.SupportsAutomaticGraphicsSwitching);

		public override string ToString() => $"{this.currentLanguage};{this.supportsAutomaticGraphicsSwitching}";
	}
}
