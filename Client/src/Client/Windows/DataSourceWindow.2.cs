/*
 * Hosts the editing view for one connection data source in a modal dialog.
 * DataSourceConnectionFactory picks that view for the data source, and it sits under a header
 * showing the type name and the data source ID. Save leaves the dialog open while the view reports
 * invalid input; otherwise it saves the view, answers Ok and hides the dialog.
 */
using System;
using Client.Helpers;
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows
{
	public class DataSourceWindow : BaseModalDialog
	{
		#region UI Controls

		[Builder.Object] private readonly Box boxRoot;
		[Builder.Object] private readonly Label lblID;
		[Builder.Object] private readonly Label lblHeaderTitle;
		[Builder.Object] private readonly Image imgHeaderImage;

        #endregion

        #region Fields

		private BaseConnectionDataSource connectionDataSource;
		private readonly BgalvoTecSourceView view;

		#endregion

		#region Constructors

		public DataSourceWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private DataSourceWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(DataSourceWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);


			this.connectionDataSource = dataSource;

			// dataSource must be non-null: its TypeName, its ID and the factory call all read it.
			this.lblHeaderTitle.Text = this.connectionDataSource.TypeName;
			this.imgHeaderImage.Pixbuf = ImageResources.RibbonDataSourcesLarge.ToPixbuf();

			this.view = DataSourceConnectionFactory.CreateView(this.connectionDataSource, false);
			
			this.lblID.Text = this.connectionDataSource.ID.ToString();

			this.boxRoot.Add(this.view);
		}

		#endregion

		#region Events Delegates

		private void OnCancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		private void OnSave(object sender, EventArgs args)
		{
			// Invalid input returns with no response, so the dialog stays open for correction.
			if (!this.view.ValidateDataSource())
				return;

			// Only validated input reaches Save, and the Ok response follows it, so the caller
			// sees Ok only after the view has saved.
			this.view.Save();

			this.Respond(ResponseType.Ok);

			this.Hide();
		}

		#endregion
	}
}
