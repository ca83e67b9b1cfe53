/*
 * Plain notification data: a title, a message and an optional image.
 */
using Daldevel.Drawing;

namespace Core
{
    public class SimpleUserNotification : IUserNotification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public Image Image { get; set; }
    }
}
