using Foundation;

namespace Client.Scaffolds
{
	public partial class RDPConnectionModel
	{
		private NSArray _availableCredentials;

		/// <summary>
		/// The credential entries the gateway may use, read once.
		/// </summary>
		[Export("availableCredentials")]
		public NSArray AvailableCredentials => _availableCredentials ??= Client.UIHelper.GetAvailableCredentials();
	}
}
