/*
 * Named command run against a ConnectionContext, which takes a U parameter and returns a T result.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IRemoteCommand<out T, in U>
    {
        string Name { get; }

        T Execute(ConnectionContext context, U parameter);
    }
}
