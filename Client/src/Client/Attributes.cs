/*
 * Declares class-level attributes that pair a class with the descriptor, add-on or VPN type it
 * serves, so other code can find connectors, editors, openers and settings-view overrides by
 * reading these attributes back from the class. Every attribute here sets AllowMultiple to true
 * and Inherited to false, so one class may carry several of them and subclasses do not get them.
 * The constructors only store their arguments. After construction the values cannot change, since
 * every property has a private setter or no setter.
 */
using System;

namespace Client
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class ConnectorForConnectionTypeDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Embedded defaults to false when the caller omits it.
        /// </summary>
        public ConnectorForConnectionTypeDescriptorAttribute(Type connectionTypeDescriptor, bool embedded = false)
        {
            this.ConnectionTypeDescriptor = connectionTypeDescriptor;
            this.Embedded = embedded;
            // A null CustomTag means no tag was given, which is not the same as a tag of 0 from
            // the other overload.
            this.CustomTag = null;
        }

        /// <summary>
        /// This overload always sets CustomTag, so even an explicit 0 counts as a tag.
        /// </summary>
        public ConnectorForConnectionTypeDescriptorAttribute(Type connectionTypeDescriptor, int customTag, bool embedded = false)
        {
            this.ConnectionTypeDescriptor = connectionTypeDescriptor;
            this.Embedded = embedded;
            this.CustomTag = customTag;
        }

        public Type ConnectionTypeDescriptor { get; private set; }

        public int? CustomTag { get; private set; }

        public bool Embedded { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class EditorForAddOnAttribute : Attribute
    {
        public EditorForAddOnAttribute(Type addOn)
        {
            this.AddOn = addOn;
        }

        public Type AddOn { get; private set; }

        /// <summary>
        /// Pairs the add-on with the view model type that backs its editor.
        /// </summary>
        public EditorForAddOnAttribute(Type addOn, Type viewModelType)
            : this(addOn)
        {
            // ViewModelType stays null when only the single-argument constructor is used.
            this.ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class EditorForTypeDescriptorAttribute : Attribute
    {
        public Type TypeDescriptor { get; }

        public EditorForTypeDescriptorAttribute(Type typeDescriptor)
        {
            this.TypeDescriptor = typeDescriptor;
        }

        /// <summary>
        /// Pairs the type descriptor with the view model type that backs its editor.
        /// </summary>
        public EditorForTypeDescriptorAttribute(Type typeDescriptor, Type viewModelType)
            : this(typeDescriptor)
        {
            // ViewModelType stays null when only the single-argument constructor is used.
            this.ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class OpenerForVPNTypeDescriptorAttribute : Attribute
    {
        public OpenerForVPNTypeDescriptorAttribute(Type vpnTypeDescriptor)
        {
            this.VPNTypeDescriptor = vpnTypeDescriptor;
        }

        public Type VPNTypeDescriptor { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class OverrideSettingsViewForTypeDescriptorAttribute : Attribute
    {
        public OverrideSettingsViewForTypeDescriptorAttribute(Type typeDescriptor)
        {
            this.TypeDescriptor = typeDescriptor;
        }

        public Type TypeDescriptor { get; private set; }
    }
}
