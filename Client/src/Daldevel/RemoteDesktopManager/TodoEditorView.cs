/*
 * Gives the to-do editor its native-backed view; both constructors simply forward their handle or
 * coder to BaseView.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TodoEditorView : BaseView
	{
		public TodoEditorView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TodoEditorView (NSCoder coder) : base (coder)
		{
		}
	}
}
