namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel
	{
		/// <summary>
		/// The entry that the exported properties read and write: the same object as _credentialsConnection, under the
		/// name those properties use.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.CredentialsConnection cc23c438bf8fd003014b7bcac03830f33 => _credentialsConnection;
	}
}
