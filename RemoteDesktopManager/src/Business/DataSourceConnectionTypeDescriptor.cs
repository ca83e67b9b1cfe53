/*
 * Declares the data source as a group entry by setting both its category and universal category to
 * Group, and turns off external use and credentials; every other flag keeps the base class value.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataSourceConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public DataSourceConnectionTypeDescriptor()
            : base(Properties.BusinessResources.ConnectionType_DataSource, ConnectionType.DataSource, SvgNames.DataSource)
        {
            this.ConnectionCategory = ConnectionCategory.Group;
            this.UniversalCategory = ConnectionUniversalCategory.Group;
            this.SupportExternal = false;
            this.SupportCredentials = false;
        }
    }
}
