namespace Client.Scaffolds
{
	public partial class DataEntryConnectionModel
	{
		/// <summary>
		/// Ends the editing of the entry. Every setter of this model writes straight to the wrapped entry,
		/// so nothing is pending and the commit succeeds.
		/// </summary>
		public bool CommitChanges()
		{
			return true;
		}
	}
}
