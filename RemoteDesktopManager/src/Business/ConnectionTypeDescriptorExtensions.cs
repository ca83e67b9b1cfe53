namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the settings windows read of any type descriptor.
    /// </summary>
    public static class ConnectionTypeDescriptorExtensions
    {
        extension(IConnectionTypeDescriptor descriptor)
        {
            /// <summary>
            /// The name of the type's SVG art, as the connection and VPN descriptors hold it; null for a descriptor without one.
            /// </summary>
            public string SvgName => descriptor switch
            {
                BaseConnectionTypeDescriptor connectionDescriptor => connectionDescriptor.SvgName,
                BaseDescriptor vpnDescriptor => vpnDescriptor.SvgName,
                _ => null,
            };

            /// <summary>
            /// The entry-kind flags the add-entry window lists, as the connection descriptors hold them;
            /// false for a descriptor without them.
            /// </summary>
            public bool IsAddOn => descriptor is BaseConnectionTypeDescriptor { IsAddOn: true };

            public bool IsDeprecated => descriptor is BaseConnectionTypeDescriptor { IsDeprecated: true };

            public bool IsExcludedFromFree => descriptor is BaseConnectionTypeDescriptor { IsExcludedFromFree: true };
        }
    }
}
