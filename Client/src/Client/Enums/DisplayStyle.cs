/*
 * Two display style choices, Scale and Scrollbar, valued zero and one.
 */
namespace Client.Enums;

public enum DisplayStyle
{
    Scale,
    Scrollbar,
}
