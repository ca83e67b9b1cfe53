/*
 * Declares two repeatable class attributes that tie an editor class to what it edits. One records
 * a type descriptor and the other an add-on type, and neither is inherited by subclasses.
 */
namespace Client
{
    using System;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Services;

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class EditorForTypeDescriptorAttribute : Attribute
    {
        public Type TypeDescriptor { get; }
        public EditorForTypeDescriptorAttribute(Type typeDescriptor)
        {
            this.TypeDescriptor = typeDescriptor;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class EditorForAddOnAttribute : Attribute
    {
        public EditorForAddOnAttribute(Type addOn)
        {
            this.AddOn = addOn;
        }
        public Type AddOn { get; private set; }
    }
}
