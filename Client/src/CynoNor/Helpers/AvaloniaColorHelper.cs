using Avalonia.Media;

namespace Daldevel.RemoteDesktopManager.CynoNor.Helpers
{
    /// <summary>
    /// Colours shared by the Avalonia views hosted in GTK.
    /// </summary>
    public static class AvaloniaColorHelper
    {
        /// <summary>
        /// The background an embedded view takes where the GTK one can't be sampled.
        /// </summary>
        public static Color DefaultBackgroundColor => Colors.White;
    }
}
