/*
 * Service naming add-ons by id, encrypting and decrypting values per add-on, and flagging
 * connections whose add-on is missing.
 */
namespace Daldevel.RemoteDesktopManager.Services;

using Business;

public interface IAddOnService : IService
{
    string AddOnName(string addOnID);
    string Decrypt(string encryptedValue, string addOnID);
    string Encrypt(string value, string addOnID);
    bool IsMissingAddOn(Connection connection);
}
