using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using OpenerForVPNTypeDescriptorAttribute = global::Client.OpenerForVPNTypeDescriptorAttribute;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Which entry kinds this build supports. A session kind is supported when a connector marked with
    /// ConnectorForConnectionTypeDescriptor exists for its descriptor, a VPN kind when an opener marked with
    /// OpenerForVPNTypeDescriptor exists for it (the connector and opener factories' own type lists). Kinds that
    /// open nothing (the entry kinds ConnectionDefinitionManager counts as no session, such as folders; system
    /// descriptors; the inherited VPN) and the other families (information, credential, document, contact, tool,
    /// sync, ...) are supported. A kind can be added when it is supported, not a system one and not removed, as
    /// the add-entry lists filter. It calls SupportManager nowhere (SupportManager hands on to it).
    /// </summary>
    public class SupportService : ISupportService
    {
        public string ServiceName => nameof(ISupportService);

        public bool IsAddSupport(IConnectionTypeDescriptor descriptor) => IsSupported(descriptor) && !descriptor.IsSystem && !descriptor.IsRemoved;

        /// <summary>
        /// A sub-template is supported when the session kind that lists it is.
        /// </summary>
        public bool IsSubTypeSupported(string subType)
        {
            var descriptor = Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(d => d.SubTemplateDescriptors.Any(s => string.Equals(s.SubTemplateID, subType, StringComparison.OrdinalIgnoreCase)));
            return descriptor != null && IsSupported(descriptor);
        }

        public bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            if (descriptor == null)
            {
                return false;
            }

            if (descriptor.IsSystem)
            {
                return true;
            }

            switch (descriptor)
            {
                case ConnectionTypeDescriptor entry when !ConnectionDefinitionManager.IsSessionType(entry.ConnectionType):
                    return true;
                case ConnectionTypeDescriptor or AddOnConnectionTypeDescriptor:
                    return global::Client.ConnectorFactory.TypeCache.Any(t => t.GetCustomAttributes(typeof(ConnectorForConnectionTypeDescriptorAttribute), false)
                        .Cast<ConnectorForConnectionTypeDescriptorAttribute>().Any(a => a.ConnectionTypeDescriptor == descriptor.GetType()));
                case VPNTypeDescriptor vpn when vpn.Application == VPNApplication.Inherited:
                    return true;
                case VPNTypeDescriptor:
                    return global::Client.VPNOpenerFactory.TypeCache.Any(t => t.GetCustomAttributes(typeof(OpenerForVPNTypeDescriptorAttribute), false)
                        .Cast<OpenerForVPNTypeDescriptorAttribute>().Any(a => a.VPNTypeDescriptor == descriptor.GetType()));
                default:
                    return true;
            }
        }
    }
}
