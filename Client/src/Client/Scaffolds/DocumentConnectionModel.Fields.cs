namespace Client.Scaffolds
{
	public partial class DocumentConnectionModel
	{
		/// <summary>The wrapped document settings: every property reads and writes them directly.</summary>
		private Daldevel.RemoteDesktopManager.Business.DocumentConnection documentConnection;
	}
}
