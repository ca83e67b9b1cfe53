/*
 * Dialog result with a canceled flag, a message and a ticket number.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionLogResult
    {
        bool Canceled { get; }
        string Message { get; }
        string TicketNumber { get; }
    }
}
