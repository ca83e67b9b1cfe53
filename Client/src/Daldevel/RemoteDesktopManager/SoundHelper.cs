using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The system sounds the views play: Funk, when a key command can't be carried out.
    /// </summary>
    public static class SoundHelper
    {
        public static NSSound FunkSound => NSSound.FromName("Funk");
    }
}
