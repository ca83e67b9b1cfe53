/*
 * Sets up a tab bar view whose button width limit and bold selected tab follow the user's options.
 */
using Client;
using Client.Controls;
using AppKit;
using Foundation;
using System;
using CoreGraphics;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Controls
{
    [Register ("RDMTabbedBarView")]
    public class RDMTabbedBarView : MMTabBarView
    {
        public RDMTabbedBarView (IntPtr handle) : base (handle)
        {
			Initialize ();
        }

		public RDMTabbedBarView ()
		{
			Initialize ();
		}

		/// <summary>
		/// Both constructors call this, copying TabMaxWidth and BoldSelectedTab from
		/// OptionManager.Options into the inherited properties.
		/// </summary>
		void Initialize ()
		{
			ButtonMaxWidth =Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.TabMaxWidth;
			HasBoldSelection = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.BoldSelectedTab;
		}
	}
}
