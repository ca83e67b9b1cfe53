namespace Client.Scaffolds
{
	public partial class VPNConnectionModel
	{
		/// <summary>The wrapped connection, under the second name some pieces of this class use: the same object as vPNConnection.</summary>
		private Daldevel.RemoteDesktopManager.Business.VPNConnection c52f5a4b5da7c853b8068889fe9dc3069 => vPNConnection;

		/// <summary>The same object again, under the name the designer piece uses.</summary>
		private Daldevel.RemoteDesktopManager.Business.VPNConnection _VPNConnectionModel => vPNConnection;

		[Foundation.Export("jumpPrivateVaultSearchString")]
		public string JumpPrivateVaultSearchString
		{
			get => vPNConnection == null ? null : vPNConnection.JumpPrivateVaultSearchString ?? string.Empty;
			set
			{
				if (vPNConnection.JumpPrivateVaultSearchString != value)
				{
					WillChangeValue("jumpPrivateVaultSearchString");
					vPNConnection.JumpPrivateVaultSearchString = value;
					DidChangeValue("jumpPrivateVaultSearchString");
					OnPropertyChanged("JumpPrivateVaultSearchString");
				}
			}
		}
	}
}
