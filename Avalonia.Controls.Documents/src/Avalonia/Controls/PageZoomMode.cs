/*
 * Zoom choice: Custom as the zero default, or fitting the page width or whole page.
 */
namespace Avalonia.Controls
{
    public enum PageZoomMode
    {
        Custom = 0,
        FitWidth = 1,
        FitPage = 2,
    }
}
