/*
 * Share-password prompt outcome: key, passphrase, a trust-this-device flag and a cancel flag.
 */
namespace Core
{
    public interface ISharePasswordResult
    {
        bool Canceled { get; }
        string Key { get; }
        string Passphrase { get; }
        bool TrustThisDevice { get; }
    }
}
