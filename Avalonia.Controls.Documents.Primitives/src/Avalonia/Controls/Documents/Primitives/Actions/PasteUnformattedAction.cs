/*
 * Pastes clipboard content as plain text. ExecuteAsync follows the same path as the formatted
 * paste, but reads only a plain-text snapshot, so source formatting is dropped. The shortcut is V
 * with the platform's command and selection modifiers together.
 */
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Input.Platform;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class PasteUnformattedAction : EditorAction
{
	public override string Id => "Edit.PasteUnformatted";

	public override string DisplayName => "Paste Without Formatting";

	public override KeyGesture? Gesture
	{
		get
		{
			PlatformHotkeyConfiguration required = PlatformHotkeys.GetConfiguration(null);
			// Combines both modifier sets. Where they are Ctrl and Shift, this gives Ctrl+Shift+V.
			return new KeyGesture(Key.V, required.CommandModifiers | required.SelectionModifiers);
		}
	}

	public override bool CanExecute(ITextEditorHost host)
	{
		if (((IInteractiveTextHost)host).TextDocument != null && !host.IsReadOnly)
		{
			return ((IInteractiveTextHost)host).Selection != null;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
	}

	public override async Task ExecuteAsync(ITextEditorHost host)
	{
		TextSelection selection;
		// Leaves when there is no document or selection, or when the host can't reach a TopLevel
		// because it is not a Visual.
		if (((IInteractiveTextHost)host).TextDocument == null || (selection = ((IInteractiveTextHost)host).Selection) == null || !(host is Visual visual))
		{
			return;
		}
		IClipboard clipboard = TopLevel.GetTopLevel(visual)?.Clipboard;
		if (clipboard == null)
		{
			return;
		}
		// A null snapshot means there was no usable text.
		DocumentSnapshot ds = await ClipboardOperations.TryGetPlainTextSnapshotAsync(clipboard);
		if (ds == null)
		{
			return;
		}
		TextDocument document = ((IInteractiveTextHost)host).TextDocument;
		using (document.BeginSelectionContext(selection))
		{
			using (document.BeginChange())
			{
				selection.InsertSnapshot(ds);
			}
		}
	}
}
