using System;

namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// Used to mark classes and enums as Angular model generators
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public class AngularModelGeneratorAttribute : Attribute
    {
        /// <summary>
        /// Both arrays start empty rather than null, so readers can iterate them without a null
        /// check.
        /// </summary>
        public Int32[] Excludes { get; set; }
        public Int32[] Includes { get; set; }

        public AngularModelGeneratorAttribute()
        {
            Excludes = new Int32[0];
            Includes = new Int32[0];
        }
    }
}
