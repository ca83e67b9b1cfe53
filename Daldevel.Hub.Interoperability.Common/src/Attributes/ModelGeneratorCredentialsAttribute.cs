using System;

namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// Used to mark methods where the ModelGenerator should parse parameters as secure string
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ModelGeneratorCredentialsAttribute : Attribute
    {
        /// <summary>
        /// No settings; the presence of the attribute on a method is the whole signal.
        /// </summary>
        public ModelGeneratorCredentialsAttribute()
        {
        }
    }
}
