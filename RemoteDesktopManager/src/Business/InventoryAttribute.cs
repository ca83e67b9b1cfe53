/*
 * Property-only attribute whose settings carry a display name, suffix, format, enum type and
 * visibility flags for an inventory field.
 */
using System;
namespace Daldevel.RemoteDesktopManager.Business
{
    [AttributeUsage(AttributeTargets.Property)]
    public class InventoryAttribute : Attribute
    {       
        public bool Enabled { get; set; }
        public Type EnumType { get; set; }
        public bool Hide { get; set; }
        public InventoryAttributeFormat Format { get; set; }
        public string Name { get; set; }
        public string Sufix { get; set; }
    }
}
