using System;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// Finds the connector class marked with ConnectorForConnectionTypeDescriptor for a descriptor (its exact type,
    /// the embedded flag and the custom tag) and creates it, like VPNOpenerFactory does for VPN openers.
    /// </summary>
    public class ConnectorFactory : IConnectorFactory
    {
        public string ServiceName => "ConnectorFactory";

        internal static Type[] TypeCache { get; set; } = AssemblyHelper.GetDaldevelAssemblies().SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseConnector))).ToArray();

        public BaseConnector ConnectorForAddOnConnectionTypeDescriptor(AddOnConnectionTypeDescriptor addOnConnectionTypeDescriptor, bool embedded = false, int? customTag = null)
        {
            return Create(addOnConnectionTypeDescriptor, embedded, customTag, addOnConnectionTypeDescriptor.AddOn);
        }

        public BaseConnector ConnectorForConnectionTypeDescriptor(BaseConnectionTypeDescriptor baseConnectionTypeDescriptor, bool embedded = false, int? customTag = null)
        {
            if (baseConnectionTypeDescriptor is AddOnConnectionTypeDescriptor addOnDescriptor)
            {
                return ConnectorForAddOnConnectionTypeDescriptor(addOnDescriptor, embedded, customTag);
            }

            return Create(baseConnectionTypeDescriptor, embedded, customTag, null);
        }

        private static BaseConnector Create(BaseConnectionTypeDescriptor descriptor, bool embedded, int? customTag, object addOn)
        {
            Type type = TypeCache.FirstOrDefault(t => t.GetCustomAttributes(typeof(ConnectorForConnectionTypeDescriptorAttribute), false)
                .Cast<ConnectorForConnectionTypeDescriptorAttribute>()
                .Any(x => x.ConnectionTypeDescriptor == descriptor.GetType() && x.Embedded == embedded && x.CustomTag == customTag));
            if (type == null)
            {
                return null;
            }

            // Connectors take nothing, the UI engine, the add-on, or both: the constructor with the most of them is used.
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var args = new object[parameters.Length];
                bool filled = true;
                for (int i = 0; i < parameters.Length && filled; i++)
                {
                    Type parameterType = parameters[i].ParameterType;
                    if (parameterType == typeof(ConnectionEngine))
                        args[i] = EngineCurrencyManager.CurrentUIEngine;
                    else if (addOn != null && parameterType.IsInstanceOfType(addOn))
                        args[i] = addOn;
                    else
                        filled = false;
                }

                if (filled)
                {
                    return (BaseConnector)constructor.Invoke(args);
                }
            }

            return null;
        }
    }
}
