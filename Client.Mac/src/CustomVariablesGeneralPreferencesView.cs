/*
 * Plain container view for the custom-variables preferences page, constructible by the Objective-C
 * runtime from a handle or a nib coder.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CustomVariablesGeneralPreferencesView")]
	public partial class CustomVariablesGeneralPreferencesView : BaseView
	{
	    public CustomVariablesGeneralPreferencesView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public CustomVariablesGeneralPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
