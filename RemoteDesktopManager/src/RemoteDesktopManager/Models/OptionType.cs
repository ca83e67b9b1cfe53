/*
 * Kinds of option entry, implicitly numbered from zero to five.
 */
namespace RemoteDesktopManager.Models
{
    public enum OptionType
    {
        Switch,
        Selector,
        Hyperlink,
        Color,
        SeekBar,
        Delete,
    }
}
