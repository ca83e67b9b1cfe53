/*
 * Registered view for the script editor nib; it only adds the native-handle and coder constructors
 * to BaseView.
 */
using System;
using AppKit;
using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	#region ScriptEditorView
	
	[Register("ScriptEditorView")]
	public class ScriptEditorView : BaseView
	{
		#region Constructor
		public ScriptEditorView (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public ScriptEditorView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
	#endregion
}
