/*
 * Flow-box tile for one data source, loaded from the "DataSourceBox" object of a builder, showing
 * the source's large image and its name. The public constructor makes a new builder so that each
 * tile has its own widgets. Autoconnect must run before the image and label fields are read,
 * because it is what fills them.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using GLib;
using Object = GLib.Object;

namespace Client.Views.Controls
{
    public class DataSourceBox : FlowBoxChild
    {
        public DataSourceBox(BaseConnectionDataSource ds) : this(ds, BuilderHelper.CreateBuilder()) { }

        private DataSourceBox(BaseConnectionDataSource ds, Builder builder) : base(builder.GetRawOwnedObject("DataSourceBox"))
        {
            builder.Autoconnect(this);
            DataSource = ds;

            // Image and name are copied once here, so later changes to the data source do not show
            // on the tile.
            imgDataSource.Pixbuf = DataSource.ImageLarge.ToPixbuf();
            lblName.Text = DataSource.Name;
        }
        
        public BaseConnectionDataSource DataSource { get; }

        #pragma warning disable 649
        [Builder.ObjectAttribute]
        private readonly Image imgDataSource;
        [Builder.ObjectAttribute]
        private readonly Label lblName;
        #pragma warning restore 649
    }
}
