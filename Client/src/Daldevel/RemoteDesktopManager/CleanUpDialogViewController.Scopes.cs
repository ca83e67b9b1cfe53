using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class CleanUpDialogViewController
	{
		/// <summary>
		/// The scopes the vault pop-up offers: the entry alone or everywhere (the two LoadView
		/// picks its default from). Built once on first read.
		/// </summary>
		[Export("availableScopes")]
		public NSArray AvailableScopes
		{
			get
			{
				if (availableScopes == null)
				{
					availableScopes = Client.UIHelper.GetEnumValuesIncluded(new[] { DeleteHistoryScope.Entry, DeleteHistoryScope.Everywhere });
				}

				return availableScopes;
			}
		}
	}
}
