using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default, Inherited and DataSource defer to another level, while None, Warning and Error are
    /// the outcomes that decide.
    /// </summary>
    [AngularModelGenerator]
    public enum AssetPasswordTemplateEnforcement : int
    {
        /// <summary>
        /// Indeterminate password template enforcement; depends on the circumstances.
        /// </summary>
        Default = 0,

        /// <summary>
        /// No password validation.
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
        /// Password validation generates warnings.
        /// </summary>
        Warning = 4,

        /// <summary>
        /// Password validation generates errors.
        /// </summary>
        Error = 5
    }
}
