/*
 * Carries an account and a resource chosen in a picker, each as ID and name, plus a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectPMProEntry
    {
        string AccountID { get; }

        string AccountName { get; }

        bool Canceled { get; }

        string ResourceID { get; }

        string ResourceName { get; }
    }
}
