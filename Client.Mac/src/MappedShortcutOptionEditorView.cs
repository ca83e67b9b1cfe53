/*
 * Registers the view class that the mapped-shortcut editor controller loads from its nib, with the
 * handle and coder constructors AppKit calls.
 */
using System;

using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MappedShortcutOptionEditorView")]
    public class MappedShortcutOptionEditorView : BaseView
    {
		#region Constructor
		public MappedShortcutOptionEditorView (nint handle) : base (handle)
		{
			
		}
		
		[Export ("initWithCoder:")]
		public MappedShortcutOptionEditorView (NSCoder coder) : base (coder)
		{
		    
		}
		#endregion
	}
}
