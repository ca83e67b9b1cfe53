/*
 * Shows a modal editor for one data source. The header is filled from its type name and ID, and
 * the body is a view that DataSourceConnectionFactory creates for that data source. Save keeps the
 * dialog open until the view validates, then lets the view write its changes and answers Ok;
 * Cancel answers without saving.
 */
using Client.Helpers;
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;

namespace Client.Windows
{
    public class DataSourceWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Box boxRoot = null;

        [Builder.Object]
        private readonly Label lblID = null;

        [Builder.Object]
        private readonly Label lblHeaderTitle = null;

        [Builder.Object]
        private readonly Image imgHeaderImage = null;

        private BaseConnectionDataSource connectionDataSource;

        private readonly BgalvoTecSourceView view;

        public DataSourceWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder(GetCurrentScriptFilename())) { }

        /// <summary>
        /// The data source must not be null, because its TypeName and ID are read straight away.
        /// </summary>
        private DataSourceWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(DataSourceWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            connectionDataSource = dataSource;

            lblHeaderTitle.Text = connectionDataSource.TypeName;
            imgHeaderImage.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.DataSource).ToPixbuf();

            view = DataSourceConnectionFactory.CreateView(connectionDataSource);

            lblID.Text = connectionDataSource.ID.ToString();

            // The created view is the only content added to boxRoot.
            boxRoot.Add(view);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnSave(object sender, EventArgs args)
        {
            // On invalid input the handler returns without responding, so the user can correct the
            // input and try again.
            if (!view.ValidateDataSource())
                return;
            
            view.Save();
            
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
