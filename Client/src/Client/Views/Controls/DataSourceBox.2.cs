/*
 * Flow box child loaded from the builder's "DataSourceBox" object that shows a data source's large
 * image and name.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Builder = Gtk.Builder;
using Image = Gtk.Image;
using FlowBoxChild = Gtk.FlowBoxChild;
using Label = Gtk.Label;

namespace Client.Views.Controls;

public class DataSourceBox : FlowBoxChild
{
    [Builder.Object]
    private readonly Image imgDataSource;

    [Builder.Object]
    private readonly Label lblName;

    public DataSourceBox(BaseConnectionDataSource ds) : this(ds, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The builder's "DataSourceBox" object becomes this widget's native handle.
    /// </summary>
    private DataSourceBox(BaseConnectionDataSource ds, Builder builder) : base(builder.GetRawOwnedObject("DataSourceBox"))
    {
        // Fills imgDataSource and lblName, which the lines below use; before this they are null.
        builder.Autoconnect(this);

        DataSource = ds;
        imgDataSource.Pixbuf = DataSource.ImageLarge.ToPixbuf();
        lblName.Text = DataSource.Name;
    }

    public BaseConnectionDataSource DataSource { get; }
}
