namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// Metadata keys for <see cref="AngularModelGeneratorAttribute.Includes"/>.
    /// </summary>
    public static class AngularModelMetadata
    {
        /// <summary>
        /// The generated model gets a constructor.
        /// </summary>
        public const int Constructor = 2;
    }
}
