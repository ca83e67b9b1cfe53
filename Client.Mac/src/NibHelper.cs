namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Nib names of the settings controllers.
	/// </summary>
	public static class NibHelper
	{
		/// <summary>
		/// The nib a controller loads is named after its view (the other copies of these controllers name it directly).
		/// </summary>
		public static string ControllerName(string viewName)
		{
			return viewName;
		}
	}
}
