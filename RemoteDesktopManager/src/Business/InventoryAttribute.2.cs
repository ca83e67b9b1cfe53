/*
 * Can be applied only to properties. It carries per-property settings (a name, suffix, format,
 * enum type, and Enabled and Hide flags) that stay unset until a usage assigns them.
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



        public InventoryAttribute()
        {
        }
    }
}
