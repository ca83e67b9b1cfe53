// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Scaffolds;
using System.Runtime.CompilerServices;

namespace Client
{
	partial class AttachmentViewHistoryViewController
	{
		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		NSArrayController historyArrayController { get; set; }


		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		NSTableView historyTableView { get; set; }

		[Action ("CompareMenu:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void CompareMenu (Foundation.NSObject sender);


		[Action ("DeleteAllMenu:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void DeleteAllMenu (Foundation.NSObject sender);


		[Action ("DeleteMenu:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void DeleteMenu (Foundation.NSObject sender);


		[Action ("ResurrectMenu:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void ResurrectMenu (Foundation.NSObject sender);



		[Action ("RevertMenu:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void RevertMenu (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
			if (historyArrayController != null) {
				historyArrayController.Dispose ();
				historyArrayController = null;
			}
			if (historyTableView != null) {
				historyTableView.Dispose ();
				historyTableView = null;
			}
		}
	}
}
