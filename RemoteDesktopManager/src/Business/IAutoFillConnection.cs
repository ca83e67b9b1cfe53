namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a web login form is filled with.
    /// </summary>
    public interface IAutoFillConnection
    {
        string Domain { get; }

        string Password { get; }

        string Url { get; }

        string Username { get; }
    }
}
