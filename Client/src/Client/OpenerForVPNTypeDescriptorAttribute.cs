/*
 * Records on a class the VPN type descriptor type given to its constructor. The attribute is
 * repeatable and not inherited.
 */
using System;

namespace Client
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class OpenerForVPNTypeDescriptorAttribute : Attribute
    {
        public OpenerForVPNTypeDescriptorAttribute(Type vpnTypeDescriptor)
        {
            this.VPNTypeDescriptor = vpnTypeDescriptor;
        }
        public Type VPNTypeDescriptor { get; private set; }
    }
}
