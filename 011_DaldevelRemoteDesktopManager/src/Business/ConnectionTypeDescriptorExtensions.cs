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
        }
    }
}
