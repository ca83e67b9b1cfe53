/*
 * Stores one type descriptor type for each use on a class. The attribute may appear several times
 * and is not inherited by subclasses.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Client
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class OverrideSettingsViewForTypeDescriptorAttribute : Attribute
    {
        public Type TypeDescriptor { get; private set; }

        public OverrideSettingsViewForTypeDescriptorAttribute(Type typeDescriptor)
        {
            this.TypeDescriptor = typeDescriptor;
        }
    }
}
