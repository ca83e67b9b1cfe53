using System;

namespace Daldevel.ModelGenerator.Attributes
{
    /// <summary>
    /// Marks a class or enum whose model is generated for the other clients. Excludes and Includes name the
    /// targets left out or kept: as numbers, as <see cref="ModelCodeGenerationTarget"/> or as <see cref="Purpose"/> values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Property)]
    public class AngularModelGeneratorAttribute : Attribute
    {
        public object Excludes { get; set; } = Array.Empty<int>();
        public object Includes { get; set; } = Array.Empty<int>();
    }
}
