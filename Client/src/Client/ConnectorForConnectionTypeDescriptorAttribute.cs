/*
 * Marks a connector class with a connection type descriptor it serves. Because the attribute can
 * be repeated, one class can declare several descriptors. Each instance records the descriptor
 * type, whether the connector is embedded, and an optional integer tag.
 */
namespace Client
{
    using System;

    using Daldevel.RemoteDesktopManager.Business;

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class ConnectorForConnectionTypeDescriptorAttribute : Attribute
    {
        public ConnectorForConnectionTypeDescriptorAttribute(Type connectionTypeDescriptor, bool embedded = false)
        {
            this.ConnectionTypeDescriptor = connectionTypeDescriptor;
            this.Embedded = embedded;
            this.CustomTag = null;
        }

        public ConnectorForConnectionTypeDescriptorAttribute(Type connectionTypeDescriptor, int customTag, bool embedded = false)
        {
            this.ConnectionTypeDescriptor = connectionTypeDescriptor;
            this.Embedded = embedded;
            this.CustomTag = customTag;
        }

        public Type ConnectionTypeDescriptor { get; private set; }

        /// <summary>
        /// Null when the constructor without a tag was used.
        /// </summary>
        public int? CustomTag { get; private set; }

        public bool Embedded { get; private set; }
    }
}
