using System;
using Avalonia.Controls.Documents.Primitives.Components;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// An editor that hosts the editing actions, the toolbar and the selection flyout.
    /// </summary>
    public interface ITextEditorHost : IInteractiveTextHost
    {
        EditorSelectionFlyout? SelectionFlyout { get; }

        DocumentViewMode ViewMode { get; }

        bool ShowPageBandsInContinuousLayout { get; }

        bool AcceptsReturn { get; }

        bool AcceptsTab { get; }

        event EventHandler? IsReadOnlyChanged;

        event EventHandler? DocumentChanged;
    }

    /// <summary>
    /// The editor a selection flyout opens on.
    /// </summary>
    public interface FlyoutEditorHost : ITextEditorHost
    {
        bool ShowSelectionFlyout { get; }
    }
}
