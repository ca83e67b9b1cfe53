using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default, Inherited and DataSource defer the choice elsewhere; only None and Custom decide it
    /// directly.
    /// </summary>
    [AngularModelGenerator]
    public enum AssetPasswordTemplateSelection : int
    {
        /// <summary>
        /// Indeterminate password template selection; depends on the circumstances.
        /// </summary>
        Default = 0,

        /// <summary>
        /// No password template available.
        /// </summary>
        None = 1,

        /// <summary>
        /// Inherited from an ancestor.
        /// </summary>
        Inherited = 2,

        /// <summary>
        /// Inherited from the data source.
        /// </summary>
        DataSource = 3,

        /// <summary>
        /// Custom from a library.
        /// </summary>
        Custom = 4
    }
}
