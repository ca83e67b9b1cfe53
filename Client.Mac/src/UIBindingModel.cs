namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Key paths of the entry pages that their views bind to.
	/// </summary>
	public static class UIBindingModel
	{
		/// <summary>
		/// The entry's view data (its connection model) on an entry page.
		/// </summary>
		public const string EntryViewDataModelKey = "connectionModel";
	}
}
