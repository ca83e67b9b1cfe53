using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Toolbar;
using Avalonia.Headless.XUnit;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The editor's toolbar, which works without an editor: its tools are hosted in its template's
/// panel, and a separator shows only between visible tools.
/// </summary>
public class EditorToolbarTests
{
    [AvaloniaFact]
    public void SeparatorsShowOnlyBetweenVisibleTools()
    {
        var bold = new ToggleTool { Action = EditorActions.Bold };
        var italic = new ToggleTool { Action = EditorActions.Italic };
        var underline = new ToggleTool { Action = EditorActions.Underline };
        var leading = new SeparatorTool();
        var between = new SeparatorTool();
        var doubled = new SeparatorTool();
        var beforeUnderline = new SeparatorTool();
        var trailing = new SeparatorTool();
        var toolbar = new EditorToolbar();
        toolbar.Tools.AddRange(new EditorTool[] { leading, bold, between, doubled, italic, beforeUnderline, underline, trailing });
        var window = new Window { Content = toolbar, Width = 800, Height = 100 };

        try
        {
            window.Show();
            window.UpdateLayout();

            Assert.IsType<StackPanel>(bold.Parent);
            Assert.Equal(new[] { false, true, false, true, false }, new[] { leading, between, doubled, beforeUnderline, trailing }.Select(s => s.IsVisible));

            // A tool removed from the toolbar leaves its panel, and the separator before it has
            // nothing left to separate.
            toolbar.Tools.Remove(underline);
            Assert.Null(underline.Parent);
            Assert.False(beforeUnderline.IsVisible);
        }
        finally
        {
            window.Close();
        }
    }
}
