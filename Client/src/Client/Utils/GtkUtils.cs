namespace Client.Utils
{
    /// <summary>
    /// GDK's number for the right mouse button, as GdkEventButton.button reports it.
    /// </summary>
    public static class GtkUtils
    {
        public const uint BUTTON_RIGHT = 3;
    }
}
