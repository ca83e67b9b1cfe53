/*
 * Tells whether a page band is the header or the footer.
 */
namespace Avalonia.Controls.Documents
{
    public enum PageBandRole
    {
        Header = 0,
        Footer = 1,
    }
}
