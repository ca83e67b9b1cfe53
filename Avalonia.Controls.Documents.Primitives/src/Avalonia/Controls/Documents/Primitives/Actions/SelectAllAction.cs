/*
 * Selects the whole document through the host's selection, using the platform's first select-all
 * hotkey as its gesture, or no gesture if that list is empty.
 */
using System.Linq;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class SelectAllAction : EditorAction
{
	public override string Id => "Edit.SelectAll";

	public override string DisplayName => "Select All";

	public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).SelectAll.FirstOrDefault();

	public override bool CanExecute(ITextEditorHost host)
	{
		// Read-only is not checked, so select-all stays available in a read-only editor.
		if (((IInteractiveTextHost)host).Selection != null)
		{
			return ((IInteractiveTextHost)host).TextDocument != null;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
		TextSelection selection = ((IInteractiveTextHost)host).Selection;
		if (selection != null)
		{
			selection.SelectAll();
		}
	}
}
