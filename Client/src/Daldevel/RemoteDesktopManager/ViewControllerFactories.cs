using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The macOS counterpart of SettingsViewFactories: the editor pages of an entry and of its kind's settings,
    /// found by the attributes the controllers carry. Each factory is created on first use.
    /// </summary>
    public static class ViewControllerFactories
    {
        private static ViewControllerFactory<BaseSettingsViewController, EditorForAddOnAttribute, IConnectionTypeDescriptor> addOnSettingsView;
        private static ViewControllerFactory<BaseConnectionViewController, ViewForConnectionTypeAttribute, Connection> connectionView;
        private static ViewControllerFactory<BaseOverrideController, OverrideSettingsViewForTypeDescriptorAttribute, object> overrideSettingsView;
        private static ViewControllerFactory<BaseSettingsViewController, EditorForTypeDescriptorAttribute, object> settingsView;
        private static ViewControllerFactory<DataSourceInfoViewController, InfoViewForDataSourceConnectionTypeDescriptorAttribute, Business.DataSources.BaseConnectionDataSource> dataSourceInfoView;

        /// <summary>
        /// The settings page of an add-on kind (session or VPN), marked for the add-on's type.
        /// </summary>
        public static ViewControllerFactory<BaseSettingsViewController, EditorForAddOnAttribute, IConnectionTypeDescriptor> AddOnSettingsView =>
            addOnSettingsView ??= new ViewControllerFactory<BaseSettingsViewController, EditorForAddOnAttribute, IConnectionTypeDescriptor>(
                (attribute, descriptor) => attribute.AddOn == (descriptor is AddOnConnectionTypeDescriptor session ? session.AddOn?.GetType()
                    : descriptor is AddOnVPNTypeDescriptor vpn ? vpn.AddOn?.GetType() : null));

        /// <summary>
        /// The editor page of an entry, marked for its kind; a kind no page is marked for gets the general editor
        /// (marked for Generic), as the Linux editor manager gives any kind it doesn't list its generic window.
        /// </summary>
        public static ViewControllerFactory<BaseConnectionViewController, ViewForConnectionTypeAttribute, Connection> ConnectionView =>
            connectionView ??= new ViewControllerFactory<BaseConnectionViewController, ViewForConnectionTypeAttribute, Connection>(
                (attribute, connection) => attribute.ConnectionType == connection.ConnectionType, attribute => attribute.ConnectionType == ConnectionType.Generic);

        /// <summary>
        /// The information view of a data source, marked for its data source type.
        /// </summary>
        public static ViewControllerFactory<DataSourceInfoViewController, InfoViewForDataSourceConnectionTypeDescriptorAttribute, Business.DataSources.BaseConnectionDataSource> DataSourceInfoView =>
            dataSourceInfoView ??= new ViewControllerFactory<DataSourceInfoViewController, InfoViewForDataSourceConnectionTypeDescriptorAttribute, Business.DataSources.BaseConnectionDataSource>(
                (attribute, dataSource) => attribute.DataSourceConnectionTypeDescriptor == dataSource.GetType());

        /// <summary>
        /// The page that replaces the default settings of an override, marked for the exact descriptor type.
        /// </summary>
        public static ViewControllerFactory<BaseOverrideController, OverrideSettingsViewForTypeDescriptorAttribute, object> OverrideSettingsView =>
            overrideSettingsView ??= new ViewControllerFactory<BaseOverrideController, OverrideSettingsViewForTypeDescriptorAttribute, object>(
                (attribute, descriptor) => attribute.TypeDescriptor == descriptor.GetType());

        /// <summary>
        /// The settings page of a kind (entry, VPN, ...), marked for the exact descriptor type.
        /// </summary>
        public static ViewControllerFactory<BaseSettingsViewController, EditorForTypeDescriptorAttribute, object> SettingsView =>
            settingsView ??= new ViewControllerFactory<BaseSettingsViewController, EditorForTypeDescriptorAttribute, object>(
                (attribute, descriptor) => attribute.TypeDescriptor == descriptor.GetType());
    }
}
