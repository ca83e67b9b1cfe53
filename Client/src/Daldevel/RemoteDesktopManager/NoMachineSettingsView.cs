/*
 * Declares the nib-registered view class for NoMachine settings, and passes both native
 * construction paths through to the base view unchanged.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NoMachineSettingsView")]
    public class NoMachineSettingsView : BaseView
    {
        #region Constructor
        public NoMachineSettingsView(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public NoMachineSettingsView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
