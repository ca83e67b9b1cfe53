namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// Keys for <see cref="AngularModelGeneratorAttribute.Includes"/>: which generated model parts a type gets.
    /// </summary>
    public static class AngularGenerationHelper
    {
        /// <summary>
        /// The model is also generated for the client.
        /// </summary>
        public const int Client = 1;
    }
}
