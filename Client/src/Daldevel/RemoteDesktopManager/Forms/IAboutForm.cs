namespace Daldevel.RemoteDesktopManager.Forms
{
	/// <summary>
	/// The about window, as GlobalManager creates and keeps it.
	/// </summary>
	public interface IAboutForm
	{
	}
}
