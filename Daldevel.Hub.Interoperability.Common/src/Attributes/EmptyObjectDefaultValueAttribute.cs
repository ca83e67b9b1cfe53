/*
 * Marker attribute for fields and properties; it holds no data of its own.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EmptyObjectDefaultValueAttribute : Attribute
    {
    }
}
