using System;

namespace System.ComponentModel
{
    /// <summary>
    /// The editor mark as some GTK settings views name it (qualified by System.ComponentModel): it is the front end's
    /// <see cref="Client.EditorForTypeDescriptorAttribute"/>, so the settings view factories find these views too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class EditorForTypeDescriptorAttribute : Client.EditorForTypeDescriptorAttribute
    {
        public EditorForTypeDescriptorAttribute(Type typeDescriptor)
            : base(typeDescriptor)
        {
        }

        public EditorForTypeDescriptorAttribute(Type typeDescriptor, Type viewModelType)
            : base(typeDescriptor, viewModelType)
        {
        }
    }
}
