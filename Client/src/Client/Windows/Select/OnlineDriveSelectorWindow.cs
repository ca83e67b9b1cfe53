/*
 * Offers a list of online data source names to pick from, or a field to type a new name. The store
 * is filled from the given array at construction, and Select starts disabled when the array is
 * empty. Create marks isNewDataSource and clicks Select, so picking and creating both finish in
 * OnSelect with Accept. DataSourceInfoName later returns the typed name or the selected row's
 * name, depending on that flag.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Select
{
	public class OnlineDriveSelectorWindow : BaseModalDialog
	{
		[Builder.Object] private readonly Button butCancel;
		[Builder.Object] private readonly Button butSelect;

		[Builder.Object] private readonly Button butCreate;
		[Builder.Object] private readonly Entry txtNewDataSource;

		[Builder.Object] private readonly Image imgOnlineDataSource;

		[Builder.Object] readonly TreeView treeView;
		[Builder.Object] readonly TreeStore dataSourceStore;

		private readonly string[] dataSourcesInfos;
		/// <summary>
		/// Set only by OnCreate and never cleared; it decides which source DataSourceInfoName
		/// reads.
		/// </summary>
		private bool isNewDataSource = false;

		public OnlineDriveSelectorWindow(string[] dataSourcesInfos)
			: this(dataSourcesInfos, BuilderHelper.CreateBuilder())
		{
		}

		private OnlineDriveSelectorWindow(string[] dataSourcesInfos, Builder builder)
			: base(builder.GetRawOwnedObject("OnlineDriveSelectorWindow"))
		{

			builder.Autoconnect(this);
			this.Translate();

			this.imgOnlineDataSource.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.DOD, ImagePaletteType.Default);

			this.dataSourcesInfos = dataSourcesInfos;

			// An empty array disables Select from the start.
			if (ExtensionUtils.IsEmpty(dataSourcesInfos))
			{
				this.butSelect.Sensitive = false;
			}

			this.BuildTreeView();
		}

		public string DataSourceInfoName
		{
			// Once Create has been used, the typed text is returned even if a row is also
			// selected.
			get { return this.isNewDataSource ? this.CreatedDriveName : this.SelectedDataSource; }
		}

		private string SelectedDataSource
		{
			get
			{

				// Column 0 of the selected row, or null when no row is selected.
				if (this.treeView.Selection.GetSelected(out var model, out var iter))
				{
					return (model.GetValue(iter, 0)).ToString();
				}
				return null;
			}
		}

		private string CreatedDriveName
		{
			get { return this.txtNewDataSource.Text; }
		}

		private void BuildTreeView()
		{
			foreach (string dataSourceInfo in this.dataSourcesInfos)
			{
				this.dataSourceStore.AppendValues(dataSourceInfo);
			}
		}

		private void OnNewDataSourceChange(object sender, EventArgs args)
		{
			// Create stays disabled while the typed name is empty or whitespace only.
			this.butCreate.Sensitive = !string.IsNullOrWhiteSpace(this.CreatedDriveName);
		}

		private void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		private void OnCreate(object sender, EventArgs args)
		{
			this.isNewDataSource = true;
			// Routes through Select so creating ends in the same Accept response as picking.
			this.butSelect.Click();
		}

		private void OnSelect(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Accept);
			this.Hide();
		}

		private void OnRowSelected(object sender, RowActivatedArgs args)
		{
			// Row activation accepts through the same Select handler.
			this.butSelect.Click();
		}

		private void OnCreateDataSourceActivated(object sender, EventArgs args)
		{
			// Only submits when Create is enabled, so a blank name is ignored.
			if (this.butCreate.Sensitive)
			{
				this.butCreate.Click();
			}
		}
	}
}
