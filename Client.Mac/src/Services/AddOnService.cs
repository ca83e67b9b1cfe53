using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The add-ons Kernel knows: those loaded are the add-on entry kinds (ConnectionType.AddOn, the add-on's ID as the
    /// subtype); an add-on's values are kept encrypted with its ID as the pass phrase (the core's basic encryption).
    /// </summary>
    public class AddOnService : IAddOnService
    {
        public string ServiceName => "AddOnService";

        /// <summary>
        /// The loaded add-on's name; the ID itself when it isn't loaded.
        /// </summary>
        public string AddOnName(string addOnID) => ConnectionTypeManager.Find(ConnectionType.AddOn, addOnID)?.Name ?? addOnID;

        public string Decrypt(string encryptedValue, string addOnID)
            => string.IsNullOrEmpty(encryptedValue) ? string.Empty : EncryptionManager.DecryptBasic(encryptedValue, addOnID);

        public string Encrypt(string value, string addOnID)
            => string.IsNullOrEmpty(value) ? string.Empty : EncryptionManager.EncryptBasic(value, addOnID);

        /// <summary>
        /// An add-on entry whose add-on isn't loaded here.
        /// </summary>
        public bool IsMissingAddOn(Connection connection)
            => connection?.ConnectionType == ConnectionType.AddOn && AddOnManager.GetAddOn(connection.ConnectionSubType) == null;
    }
}
