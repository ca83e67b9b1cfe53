/*
 * Registers a view with the Objective-C runtime under the name SQLServerUpgradeTabView, whose
 * handle and coder constructors let native code and archives create it.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.UIGrid;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerUpgradeTabView")]
	public class SQLServerUpgradeTabView : BaseView
	{
		public SQLServerUpgradeTabView(nint handle) : base(handle)
		{
		}


		[Export("initWithCoder:")]
		public SQLServerUpgradeTabView (NSCoder coder) : base (coder)
		{
		}
		
		void LoadView()
		{
		}
	}
}
