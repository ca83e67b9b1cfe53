using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default defers to the element's own credentials, while None means no credentials at all. The
    /// two are distinct and must not be merged.
    /// </summary>
    [AngularModelGenerator]
    public enum AssetCredentialsSource : int
    {
        /// <summary>
        /// Use the elements default credentials.
        /// </summary>
        Default = 0,

        /// <summary>
        /// No credentials.
        /// </summary>
        None = 1,

        /// <summary>
        /// Inherited from an ancestor.
        /// </summary>
        Inherited = 2,

        /// <summary>
        /// From a credential repository.
        /// </summary>
        CredentialRepository = 3,

        // The client's names: the element's own fields, and a link to another (credential) entry.
        Specific = Default,
        InternalFields = Default,
        Entry = CredentialRepository,
        EntrySource = CredentialRepository,
        CredentialLink = CredentialRepository,
        External = CredentialRepository
    }
}
