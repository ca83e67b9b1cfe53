/*
 * Builds a list item that describes a data-source type. It uses the type's large image, its type
 * name, a deprecated marker when the type is deprecated, and its category as the description, with
 * a "free" marker added for the RDM category.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;

namespace Client.Views.Controls
{
    public class DataSourceEntry : BaseFlowBoxListItem
    {
        public DataSourceEntry(BaseConnectionDataSource ds)
        {
            DataSource = ds;

            Image = DataSource.ImageLarge.ToPixbuf();
            Name = DataSource.TypeName;
            if (DataSource.IsDeprecated)
            {
                // For a deprecated type, the name becomes the type name followed by the localized
                // deprecated text in square brackets.
                Name += " [" + UIResources.lblDeprecated + "]";
            }

            // The description is the enum member name, so the RDM category becomes "RDM" followed
            // by the localized free text in parentheses.
            var description = DataSource.DataSourceCategory.ToString();
            if (ds.DataSourceCategory == Daldevel.RemoteDesktopManager.DataSourceCategory.RDM)
            {
                description += " (" + UIResources.lblFree + ")";
            }

            Description = description;
        }

        public BaseConnectionDataSource DataSource { get; }
    }
}
