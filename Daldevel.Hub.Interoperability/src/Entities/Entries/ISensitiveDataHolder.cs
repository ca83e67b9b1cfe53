using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// instance of holder contains a collection of instances with sensitive data
    /// </summary>
    public interface ISensitiveDataHolder
    {
        /// <summary>
        /// Encrypts the sensitive data using the specified instance.
        /// </summary>
        void Encrypt(HubInstance instance);

        /// <summary>
        /// Decrypts the sensitive data using the specified instance.
        /// </summary>
        void Decrypt(HubInstance instance);
    }
}
