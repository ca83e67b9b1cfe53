namespace Daldevel.RemoteDesktopManager.Business.Jamf
{
    /// <summary>
    /// Host services the Jamf API client logs through.
    /// </summary>
    public interface IJamfApiClientExecutionContext
    {
        void LogDebug(string message);
    }
}
