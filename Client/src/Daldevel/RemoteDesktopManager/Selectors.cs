using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The action selectors that controllers hand on to the view they show.
	/// </summary>
	public static class Selectors
	{
		public static readonly Selector ChangeFont = new Selector("changeFont:");
	}
}
