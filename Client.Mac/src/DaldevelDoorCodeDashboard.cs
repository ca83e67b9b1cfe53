/*
 * A dashboard view that the Objective-C runtime knows by its registered name, so an interface file
 * can create it. Beyond its base view it adds only a writable next-key-view override and the two
 * standard constructors.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using ObjCRuntime;
using RemoteDesktopManager.Mac.Controls;
using RemoteDesktopManager.Mac.Properties;
using Core.DoorCode;
using Client;
using Client.Controls;
using Client.Images;
using RemoteDesktopManager.Mac.Common;
using Core;
using RemoteDesktopManager.Common;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DaldevelDoorCodeDashboard")]
	public partial class DaldevelDoorCodeDashboard : FirstResponderView
	{
        #region Properties

        /// <summary>
        /// Overrides the base property with a plain auto-property, so other code can set the next
        /// view in the keyboard focus loop.
        /// </summary>
        public override NSView ViewNextKeyView { get; set; }

        #endregion 

        /// <summary>
        /// Called when the runtime wraps a native object that already exists; the coder constructor
        /// below is used when the view is decoded from an interface file.
        /// </summary>
        public DaldevelDoorCodeDashboard (IntPtr handle) : base (handle)
		{
            
		}

        [Export("initWithCoder:")]
        public DaldevelDoorCodeDashboard(Foundation.NSCoder coder) : base(coder)
        {
            
        }
	}
}
