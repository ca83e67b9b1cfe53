/*
 * Lets the user pick an existing online data source or type a name for a new one. The dialog
 * closes with Accept through OnSelect, and DataSourceInfoName then returns either the selected
 * row's name or the typed text. isNewDataSource, set by Create, chooses between the two. Create is
 * enabled only while the entry holds non-blank text, and Select is disabled when no sources were
 * given.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;

namespace Client.Windows.Select
{
	public class OnlineDriveSelectorWindow : BaseModalDialog
	{
		public OnlineDriveSelectorWindow(string[] dataSourcesInfos) : this(dataSourcesInfos, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private readonly Button butCancel, butSelect, butCreate;
		[Builder.Object]
		private readonly Entry txtNewDataSource;
		[Builder.Object]
		private readonly Image imgOnlineDataSource;
		[Builder.Object]
		private readonly TreeView treeView;
		[Builder.Object]
		private readonly TreeStore dataSourceStore;
		
		private readonly string[] dataSourcesInfos;
		private bool isNewDataSource;

		private OnlineDriveSelectorWindow(string[] dataSourcesInfos, Builder builder) : base(builder.GetRawOwnedObject("OnlineDriveSelectorWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			imgOnlineDataSource.Pixbuf = (Gdk.Pixbuf)ImageResources.GetLargeImage("Ribbon" + SvgNames.DOD, null);
			this.dataSourcesInfos = dataSourcesInfos;

			// With an empty list Select starts disabled, leaving Create as the only way to accept.
			if (this.dataSourcesInfos.IsEmpty())
			{
				butSelect.Sensitive = false;
			}

			BuildTreeView();
		}

		/// <summary>
		/// Returns the selected row's name unless Create was used, in which case it returns the
		/// entry text; with neither, it is null.
		/// </summary>
		public string DataSourceInfoName => !isNewDataSource ? SelectedDataSource : CreatedDriveName;

		private string SelectedDataSource
		{
			get
			{
				if (treeView.Selection.GetSelected(out var treeModel, out var treeIter))
				{
					// The name is read from the column given by BackupSelectorColumns.Name.
					return treeModel.GetValue(treeIter, (int)BackupSelectorColumns.Name).ToString();
				}

				return null;
			}
		}

		private string CreatedDriveName => txtNewDataSource.Text;

		private void BuildTreeView()
		{
			foreach (string dataSource in dataSourcesInfos)
			{
				dataSourceStore.AppendValues(dataSource);
			}
		}

		private void OnNewDataSourceChange(object sender, EventArgs args)
		{
			butCreate.Sensitive = !string.IsNullOrWhiteSpace(CreatedDriveName);
		}

		private void OnCancel(object sender, EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		private void OnCreate(object sender, EventArgs args)
		{
			// The flag must be set before Select is clicked so the result is taken from the entry
			// and not from the list.
			isNewDataSource = true;
			butSelect.Click();
		}

		private void OnSelect(object sender, EventArgs args)
		{
			Respond(ResponseType.Accept);
			Hide();
		}

		private void OnRowSelected(object sender, RowActivatedArgs args)
		{
			// Activating a row acts as a click on Select.
			butSelect.Click();
		}

		private void OnCreateDataSourceActivated(object sender, EventArgs args)
		{
			// Create is triggered only when the button is enabled, so blank names are never
			// accepted this way.
			if (butCreate.Sensitive)
			{
				butCreate.Click();
			}
		}
	}
}
