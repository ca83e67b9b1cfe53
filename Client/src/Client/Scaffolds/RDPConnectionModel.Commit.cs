namespace Client.Scaffolds
{
	public partial class RDPConnectionModel
	{
		/// <summary>
		/// Ends the editing of the Remote Desktop settings (the settings pages call it before OK). Every setter of this
		/// model writes straight to the settings object, so nothing is pending and the commit succeeds.
		/// </summary>
		public bool CommitChanges()
		{
			return true;
		}
	}
}
