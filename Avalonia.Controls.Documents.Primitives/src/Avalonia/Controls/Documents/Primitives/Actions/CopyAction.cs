/*
 * Copies the current selection to the clipboard. ExecuteAsync passes the selection and the host,
 * cast to Visual, to ClipboardOperations along with the shared serializer list. A read-only host
 * can still copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Input;
using Avalonia.Media.TextFormatting.Unicode;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class CopyAction : EditorAction
{
    public override string Id => "Edit.Copy";

    public override string DisplayName => "Copy";

    /// <summary>
    /// Uses the first copy gesture in the platform hotkey configuration, or null if that list is
    /// empty.
    /// </summary>
    public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).Copy.FirstOrDefault();

    public override bool CanExecute(ITextEditorHost host)
        => host.Selection is { IsEmpty: false };

    public override void Execute(ITextEditorHost host)
    {
    }

    public override async Task ExecuteAsync(ITextEditorHost host)
    {
        // If there is no selection, or the host is not a Visual, nothing happens and no error is
        // raised.
        if (host.Selection is { } selection && host is Visual visual)
        {
            await ClipboardOperations.CopyAsync(selection, visual, DocumentSerializers.Serializers);
        }
    }
}
