namespace Client.Helpers
{
    /// <summary>
    /// Marks a field that Gtk.Builder.Autoconnect fills with the builder object of the field's name, as
    /// Gtk.Builder.ObjectAttribute (and Client.Utils.UI) does.
    /// </summary>
    public class BuilderObjectAttribute : Gtk.Builder.ObjectAttribute
    {
    }
}
