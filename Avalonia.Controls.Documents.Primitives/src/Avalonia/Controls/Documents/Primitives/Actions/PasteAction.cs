/*
 * Pastes formatted clipboard content. ExecuteAsync finds the clipboard through the host's
 * top-level window. It reads a snapshot using the registered serializers and inserts it at the
 * selection within a selection context and a change scope. The synchronous Execute does nothing,
 * so the work happens only on the async path.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Input.Platform;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class PasteAction : EditorAction
{
	public override string Id => "Edit.Paste";

	public override string DisplayName => "Paste";

	/// <summary>
	/// Uses the platform's first paste gesture, or null when the platform defines none.
	/// </summary>
	public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).Paste.FirstOrDefault();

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
		// The host must be a Visual, because the clipboard is reached through its TopLevel.
		if (((IInteractiveTextHost)host).TextDocument == null || (selection = ((IInteractiveTextHost)host).Selection) == null || !(host is Visual visual))
		{
			return;
		}
		IClipboard clipboard = TopLevel.GetTopLevel(visual)?.Clipboard;
		if (clipboard == null)
		{
			return;
		}
		// A null snapshot means no clipboard format could be read, and nothing is inserted.
		DocumentSnapshot ds = await ClipboardOperations.TryGetSnapshotAsync(clipboard, DocumentSerializers.Serializers);
		if (ds == null)
		{
			return;
		}
		TextDocument document = ((IInteractiveTextHost)host).TextDocument;
		// The selection context wraps the change scope, so the insertion is tracked against this
		// selection.
		using (document.BeginSelectionContext(selection))
		{
			using (document.BeginChange())
			{
				selection.InsertSnapshot(ds);
			}
		}
	}
}
