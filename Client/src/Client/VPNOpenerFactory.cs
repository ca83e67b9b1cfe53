/*
 * Resolves a VPN descriptor to a VPNOpener instance. It looks through the VPNOpener subclasses
 * found in the Daldevel assemblies and takes the first one whose
 * OpenerForVPNTypeDescriptorAttribute names the descriptor's exact runtime type. Add-on
 * descriptors get an opener built with their add-on, and other descriptors use the parameterless
 * constructor. With no match, the result is null.
 */
using System;
using System.Linq;
using System.Reflection;
using Core;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Services;
using RemoteDesktopManager;

namespace Client
{
    public class VPNOpenerFactory : IVPNOpenerFactory, IService
    {
        public string ServiceName => "VPNOpenerFactory";

        /// <summary>
        /// Filled when the class is first used, so later lookups reuse this list. The internal
        /// setter lets it be replaced.
        /// </summary>
        internal static Type[] TypeCache { get; set; } = AssemblyHelper.GetDaldevelAssemblies().SelectMany(a => a.GetTypes(), (a, t) => new { a, t }).Where(a => a.t.IsSubclassOf(typeof(VPNOpener))).Select(a => a.t).ToArray();

        public VPNOpener OpenerForAddOnVPNTypeDescriptor(AddOnVPNTypeDescriptor addOnVPNTypeDescriptor)
        {
            // Only attributes declared on the type itself count, and the attribute's type must
            // match exactly, so a subclass of the attribute is ignored.
            Type type = TypeCache.FirstOrDefault(t =>
                t.GetCustomAttributes(false).Any(x =>
                    x.GetType() == typeof(OpenerForVPNTypeDescriptorAttribute)
                    && ((OpenerForVPNTypeDescriptorAttribute)x).VPNTypeDescriptor == addOnVPNTypeDescriptor.GetType()
                )
            );

            if (type != null)
            {
                // The opener must have a constructor taking the add-on, or Activator throws.
                VPNOpener opener = (VPNOpener)Activator.CreateInstance(type, new object[] { addOnVPNTypeDescriptor.AddOn });
                return opener;
            }

            return null;
        }

        public VPNOpener OpenerForVPNTypeDescriptor(VPNTypeDescriptor vpnTypeDescriptor)
        {
            Type type = TypeCache.FirstOrDefault(t => 
                t.GetCustomAttributes(false).Any(x =>
                    x.GetType() == typeof(OpenerForVPNTypeDescriptorAttribute)
                    && ((OpenerForVPNTypeDescriptorAttribute) x).VPNTypeDescriptor == vpnTypeDescriptor.GetType())
                );

            if (type != null)
            {
                // Needs a public parameterless constructor.
                VPNOpener opener = (VPNOpener) Activator.CreateInstance(type);
                return opener;
            }

            return null;
        }
    }
}
