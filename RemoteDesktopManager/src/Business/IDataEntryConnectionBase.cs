namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The login and one-time password values of a data entry.
    /// </summary>
    public interface IDataEntryConnectionBase
    {
        OTPCodeSize OTPCodeSize { get; }

        OTPHashAlgorithm OTPHashAlgorithm { get; }

        string OTPKey { get; }

        int OTPTimeStep { get; }

        string Domain { get; }

        string Password { get; }

        string UrlMain { get; }

        string UserName { get; }
    }
}
