/*
 * Lets the user either pick an existing online backup name from a list or type a new one. The
 * names fill a tree store at construction, and Select starts disabled when there are none. Create
 * sets isNewBackup and then clicks Select, so both routes end in OnSelect answering Accept.
 * BackupDataSourceName then reports either the typed name or the selected row's name. Row
 * activation and the entry's handler also act through the buttons rather than responding directly.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Select
{
    public class OnlineBackupSelectorWindow : BaseModalDialog
	{
		[Builder.Object] private readonly Button butCancel;
		[Builder.Object] private readonly Button butSelect;

		[Builder.Object] private readonly Button butCreate;
		[Builder.Object] private readonly Entry txtNewBackup;

		[Builder.Object] private readonly Image imgOnlineBackup;

		[Builder.Object] TreeView treeView;
		[Builder.Object] TreeStore backupStore;

		private readonly string[] backupDataSources;
		/// <summary>
		/// Chooses which source BackupDataSourceName reads; only OnCreate sets it, and nothing
		/// resets it.
		/// </summary>
		private bool isNewBackup = false;

		public OnlineBackupSelectorWindow(string[] backupDataSources)
			: this(backupDataSources, BuilderHelper.CreateBuilder())
		{
		}

		private OnlineBackupSelectorWindow(string[] backupDataSources, Builder builder)
			: base(builder.GetRawOwnedObject("OnlineBackupSelectorWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.imgOnlineBackup.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.RDMOBackup, ImagePaletteType.Default);

            this.backupDataSources = backupDataSources;

            // With no existing backups, Select is disabled from the start.
            if (ExtensionUtils.IsEmpty(backupDataSources))
            {
	            this.butSelect.Sensitive = false;
            }

            this.BuildTreeView();

        }

		private string SelectedBackupName
		{
			get
			{

				// Column 0 of the selected row as text, or null when nothing is selected.
				if (this.treeView.Selection.GetSelected(out var model, out var iter))
				{
					return (model.GetValue(iter, 0)).ToString();
				}
				return null;
			}
		}

		private string CreatedBackupName
		{
			get { return this.txtNewBackup.Text; }
		}

		public string BackupDataSourceName
		{
			// After Create, this returns the typed text even if a row is also selected.
			get { return this.isNewBackup ? this.CreatedBackupName : this.SelectedBackupName;}
		}

		private void BuildTreeView()
		{
			foreach (string backup in this.backupDataSources)
			{
				this.backupStore.AppendValues(backup);
			}
		}

		private void OnNewBackupChange(object sender, EventArgs args)
		{
			// Create is enabled only while the typed name has non-whitespace text; e.g. "  " keeps
			// it disabled.
			this.butCreate.Sensitive = !string.IsNullOrWhiteSpace(this.CreatedBackupName);
		}

		private void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		private void OnCreate(object sender, EventArgs args)
		{
			this.isNewBackup = true;
			// Clicking Select reuses OnSelect, so creating and selecting share one accept path.
			this.butSelect.Click();
		}

		private void OnSelect(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Accept);
			this.Hide();
		}

		private void OnRowSelected(object sender, RowActivatedArgs args)
		{
			// Activating a row accepts through the same Select handler.
			this.butSelect.Click();
		}

		private void OnCreateBackupCompleted(object sender, EventArgs args)
		{
			// Acts only when Create is enabled, so a blank name does nothing.
			if (this.butCreate.Sensitive)
			{
				this.butCreate.Click();
			}
		}

	}
}
