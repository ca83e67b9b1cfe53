/*
 * Status message prompt outcome: the entered message text and a cancel flag.
 */
namespace Core
{
    public interface IStatusMessageResult
    {
        bool Canceled { get; }
        string Message { get; }
    }
}
