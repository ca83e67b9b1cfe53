namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel
	{
		/// <summary>
		/// Whether the entry edited is private (it or its direct parent), as the SSH settings pages set it when they
		/// load; the model's own state, not stored with the entry (TerminalConnectionMacModel holds the same flag).
		/// </summary>
		public bool IsPrivate { get; set; }
	}
}
