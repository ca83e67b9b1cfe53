using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Windows
{
	public partial class DeleteRepositoryConfirmationWindow
	{
		/// <summary>
		/// Lists the data source's other vaults (by name) as the targets of a transfer, the first one selected.
		/// </summary>
		private DeleteRepositoryConfirmationWindow(RepositoryEntity repository, BaseConnectionDataSource dataSource, Gtk.Builder builder)
			: base(builder.GetRawOwnedObject(nameof(DeleteRepositoryConfirmationWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			foreach (var vault in dataSource.Security.GetRepositories(true).repositories.Where(r => r.ID != repository.ID).OrderBy(r => r.Name))
			{
				this.storeVaults.AppendValues(vault.Name, vault);
			}

			this.cbVaults.Active = 0;
		}
	}
}
