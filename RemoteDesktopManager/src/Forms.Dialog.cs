/*
 * Names the three operations on encryption keys: export, import or regenerate.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum EncryptionKeysOperation
    {
        Export,
        Import,
        Regenerate
    }
}
