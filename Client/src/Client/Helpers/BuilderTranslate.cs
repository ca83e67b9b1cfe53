using Gtk;

namespace Client.Helpers;

/// <summary>
/// The translation call form other versions' windows write on their builder: the window the
/// builder made is translated, with all its children, as Widget.Translate does.
/// </summary>
public static class BuilderTranslate
{
    public static void Translate(this Builder builder, Widget widget) => widget.Translate();
}
