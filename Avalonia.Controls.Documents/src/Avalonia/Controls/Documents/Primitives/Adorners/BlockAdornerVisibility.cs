/*
 * Chooses whether block adorners show always or only in context.
 */
namespace Avalonia.Controls.Documents.Primitives.Adorners
{
    public enum BlockAdornerVisibility
    {
        Always = 0,
        ContextOnly = 1,
    }
}
