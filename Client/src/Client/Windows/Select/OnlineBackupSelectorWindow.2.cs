/*
 * Lets the user pick an existing online backup or type a name for a new one, and always closes
 * through OnSelect with Accept. BackupDataSourceName gives the result: the selected row's name, or
 * the typed text once Create has been used. Create is enabled only while the entry holds non-blank
 * text.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using System;

namespace Client.Windows.Select
{
	public class OnlineBackupSelectorWindow : BaseModalDialog
	{
		public OnlineBackupSelectorWindow(string[] backupDataSources) : this(backupDataSources, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private readonly Button butCancel, butSelect, butCreate;
		[Builder.Object]
		private readonly Entry txtNewBackup;
		[Builder.Object]
		private readonly Image imgOnlineBackup;
		[Builder.Object]
		private readonly TreeView treeView;
		[Builder.Object]
		private readonly TreeStore backupStore;

		private readonly string[] backupDataSources;
		private bool isNewBackup;

		private OnlineBackupSelectorWindow(string[] backupDataSources, Builder builder) : base(builder.GetRawOwnedObject("OnlineBackupSelectorWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			imgOnlineBackup.Pixbuf = (Gdk.Pixbuf)ImageResources.RibbonRDMOBackupLarge;
			this.backupDataSources = backupDataSources;

			// With no existing backups Select is disabled, so Create is the only way to accept.
			if (this.backupDataSources.IsEmpty())
			{
				butSelect.Sensitive = false;
			}

			BuildTreeView();
		}

		private string SelectedBackupName
		{
			get
			{
				if (treeView.Selection.GetSelected(out var treeModel, out var treeIter))
				{
					return treeModel.GetValue(treeIter, (int)BackupSelectorColumns.Name).ToString();
				}

				return null;
			}
		}

		private string CreatedBackupName => txtNewBackup.Text;

		/// <summary>
		/// isNewBackup decides whether the result comes from the list selection or from the text
		/// entry; with no selection and no create, this is null.
		/// </summary>
		public string BackupDataSourceName => !isNewBackup ? SelectedBackupName : CreatedBackupName;

		private void BuildTreeView()
		{
			foreach (string backup in backupDataSources)
			{
				backupStore.AppendValues(backup);
			}
		}

		private void OnNewBackupChange(object sender, EventArgs args)
		{
			butCreate.Sensitive = !string.IsNullOrWhiteSpace(CreatedBackupName);
		}

		private void OnCancel(object sender, EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		private void OnCreate(object sender, EventArgs args)
		{
			// The flag is set before Select is clicked so that BackupDataSourceName returns the
			// typed name once the dialog closes with Accept.
			isNewBackup = true;
			butSelect.Click();
		}

		private void OnSelect(object sender, EventArgs args)
		{
			Respond(ResponseType.Accept);
			Hide();
		}

		private void OnRowSelected(object sender, RowActivatedArgs args)
		{
			// Activating a row is the same as clicking Select.
			butSelect.Click();
		}

		private void OnCreateBackupCompleted(object sender, EventArgs args)
		{
			// Create runs only when its button is enabled, that is, when the entry holds non-blank
			// text.
			if (butCreate.Sensitive)
			{
				butCreate.Click();
			}
		}
	}
}
