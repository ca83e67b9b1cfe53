/*
 * List item describing a connection data source for a flow box: its large image, its type name
 * with a deprecation tag, and its category with a free tag.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gdk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls;

public class DataSourceEntry : BaseFlowBoxListItem
{
    public DataSourceEntry(BaseConnectionDataSource ds)
    {
        DataSource = ds;
        Image = (Pixbuf)DataSource.ImageLarge;
        Name = DataSource.TypeName;
        if (DataSource.IsDeprecated)
        {
            // A deprecated type ends up shown as its type name followed by the deprecated label in
            // square brackets.
            Name += $@" [{UIResources.lblDeprecated}]";
        }
        
        string description = DataSource.DataSourceCategory.ToString();
        if (ds.DataSourceCategory == DataSourceCategory.Free)
        {
            // For example, a Free category gives its name followed by the free label in
            // parentheses.
            description += $@" ({UIResources.lblFree})";
        }

        Description = description;
    }

    public BaseConnectionDataSource DataSource { get; }
}
