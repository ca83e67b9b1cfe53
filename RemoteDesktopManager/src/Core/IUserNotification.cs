using Daldevel.Drawing;

namespace Core
{
    /// <summary>
    /// Image uses the Daldevel.Drawing type, not System.Drawing.
    /// </summary>
    public interface IUserNotification
    {
        string Title { get; }
        string Message { get; }
        Image Image { get; }
    }
}
