/*
 * Custom view for the variable option editor, with the handle and coder constructors the
 * Objective-C runtime uses to create it from a nib.
 */
using System;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CustomVariableOptionEditorView")]
	public partial class CustomVariableOptionEditorView : BaseView
	{
		public CustomVariableOptionEditorView (IntPtr handle) : base (handle)
		{
			
		}

        [Export("initWithCoder:")]
        public CustomVariableOptionEditorView(NSCoder coder) : base(coder) {

        }
	}
}
