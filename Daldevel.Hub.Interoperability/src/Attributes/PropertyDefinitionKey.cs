/*
 * Defines two attributes that carry a key: a property definition key for properties and an entry
 * definition key for classes.
 */
using System;

namespace Daldevel.Hub.Interoperability.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyDefinitionKeyAttribute : Attribute
    {
        public string PropertyDefinitionKey { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EntryDefinitionKeyAttribute : Attribute
    {
        public string EntryDefinitionKey { get; set; }
    }
}
