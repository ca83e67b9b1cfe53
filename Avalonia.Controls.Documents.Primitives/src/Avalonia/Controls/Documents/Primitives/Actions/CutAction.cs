/*
 * Cuts the current selection to the clipboard. It mirrors the copy action but calls CutAsync, and
 * it also requires the host to be editable, because cutting removes text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Input;
using Avalonia.Media.TextFormatting.Unicode;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class CutAction : EditorAction
{
    public override string Id => "Edit.Cut";

    public override string DisplayName => "Cut";

    public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).Cut.FirstOrDefault();

    /// <summary>
    /// Both checks are needed: the host must allow edits, and the selection must not be empty.
    /// </summary>
    public override bool CanExecute(ITextEditorHost host)
        => !host.IsReadOnly
           && host.Selection is { IsEmpty: false };

    public override void Execute(ITextEditorHost host)
    {
    }

    public override async Task ExecuteAsync(ITextEditorHost host)
    {
        // Nothing happens when the host is not a Visual, even if CanExecute returned true.
        if (host.Selection is { } selection && host is Visual visual)
        {
            await ClipboardOperations.CutAsync(selection, visual, DocumentSerializers.Serializers);
        }
    }
}
