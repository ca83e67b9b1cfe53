/*
 * Declares a view registered with the Objective-C runtime as AdvancedSettingsView that adds
 * nothing to BaseView beyond constructors for native creation and nib decoding.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSettingsView")]
    public class AdvancedSettingsView : BaseView
    {
        #region Constructors

        public AdvancedSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public AdvancedSettingsView(NSCoder coder) : base(coder)
        {

        }

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
