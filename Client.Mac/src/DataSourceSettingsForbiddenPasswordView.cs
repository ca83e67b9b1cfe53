/*
 * An AppKit view registered under its own name, so a nib can create it either from a native handle
 * or by decoding it with an NSCoder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsForbiddenPasswordView")]
    public class DataSourceSettingsForbiddenPasswordView : BaseView
    {
        public DataSourceSettingsForbiddenPasswordView(nint handle) : base(handle)
        {
        }

		[Export ("initWithCoder:")]
		public DataSourceSettingsForbiddenPasswordView (NSCoder coder) : base (coder)
		{
		}
    }
}
