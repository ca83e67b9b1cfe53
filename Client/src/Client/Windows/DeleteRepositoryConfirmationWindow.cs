/*
 * Confirmation dialog for deleting a repository that records one of two delete actions: delete
 * with its connections, or transfer the connections to a vault picked from a combo box. Both
 * buttons store the choice in Action, respond Ok and hide the dialog. Callers therefore read
 * Action, and SelectedVault for a transfer, after the dialog returns.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
	public partial class DeleteRepositoryConfirmationWindow : BaseModalDialog
	{
		private const int MODEL_VALUE = 1;

		[Gtk.Builder.Object] private readonly Gtk.ComboBox cbVaults = default;
		[Gtk.Builder.Object] private readonly Gtk.ListStore storeVaults = default;

		public DeleteRepositoryConfirmationWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource)
			: this(repository, dataSource, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Returns the RepositoryEntity held in column MODEL_VALUE of the active combo row, or null
		/// when no row is active.
		/// </summary>
		public RepositoryEntity SelectedVault
		{
			get
			{
				if (this.cbVaults.GetActiveIter(out var iter))
				{
					return (RepositoryEntity)this.storeVaults.GetValue(iter, MODEL_VALUE);
				}

				return null;
			}
		}

		public RepositoryDeleteAction Action { get; private set; }

		private void OnClickedDeleteVault(object sender, System.EventArgs args)
		{
			this.Action = RepositoryDeleteAction.Connections;
			this.Respond(Gtk.ResponseType.Ok);
			this.Hide();
		}

		private void OnClickedDeleteVaultAndTransfer(object sender, System.EventArgs args)
		{
			this.Action = RepositoryDeleteAction.TransferConnections;
			this.Respond(Gtk.ResponseType.Ok);
			this.Hide();
		}
	}
}
