using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AdvancedSearchEditorView")]
	partial class AdvancedSearchEditorView
	{
	}
}
