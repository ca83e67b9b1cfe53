namespace Daldevel.Sessions
{
    /// <summary>
    /// The settings a session is connected with; each kind of session defines its own members.
    /// </summary>
    public interface ISessionSettings
    {
    }
}
