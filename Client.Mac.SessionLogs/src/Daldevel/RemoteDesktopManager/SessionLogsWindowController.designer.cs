// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	partial class SessionLogsWindowController
	{
		[Outlet]
		AppKit.NSArrayController acSessionLogs { get; set; }

		[Outlet]
		AppKit.NSToolbarItem butDelete { get; set; }

		[Outlet]
		AppKit.NSToolbarItem butReload { get; set; }

		[Outlet]
		AppKit.NSToolbarItem butSettings { get; set; }

		[Outlet]
		AppKit.NSToolbarItem butShare { get; set; }

		[Outlet]
		AppKit.NSToolbarItem butToggle { get; set; }

		[Outlet]
		AppKit.NSMenuItem mnuLogging { get; set; }

		[Outlet]
		AppKit.NSMenuItem mnuRecording { get; set; }

		[Outlet]
		AppKit.NSMenuItem mnuToggle { get; set; }

		[Outlet]
		AppKit.NSSearchField searchField { get; set; }

		[Outlet]
		AppKit.NSSplitView svSessionLogs { get; set; }

		[Outlet]
		AppKit.NSView svSessionLogsLeft { get; set; }

		[Outlet]
		Client.Controls.RDMTableView tvSessionLogs { get; set; }

		[Outlet]
		AppKit.NSTextView txtLog { get; set; }

		[Action ("butDeleteClick:")]
		partial void butDeleteClick(Foundation.NSObject sender);

		[Action ("butOpenClick:")]
		partial void butOpenClick(Foundation.NSObject sender);

		[Action ("butPlayRecording:")]
		partial void butPlayRecording(Foundation.NSObject sender);

		[Action ("butReloadClick:")]
		partial void butReloadClick(Foundation.NSObject sender);

		[Action ("butSettingsClick:")]
		partial void butSettingsClick(Foundation.NSObject sender);

		[Action ("butShareClick:")]
		partial void butShareClick(Foundation.NSObject sender);

		[Action ("mnuMoveToTrashClick:")]
		partial void mnuMoveToTrashClick(Foundation.NSObject sender);

		[Action ("mnuRevealInFinderClick:")]
		partial void mnuRevealInFinderClick(Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets()
		{
			if (acSessionLogs != null) {
				acSessionLogs.Dispose ();
				acSessionLogs = null;
			}

			if (butDelete != null) {
				butDelete.Dispose ();
				butDelete = null;
			}

			if (butReload != null) {
				butReload.Dispose ();
				butReload = null;
			}

			if (butShare != null) {
				butShare.Dispose ();
				butShare = null;
			}

			if (butToggle != null) {
				butToggle.Dispose ();
				butToggle = null;
			}

			if (butSettings != null) {
				butSettings.Dispose ();
				butSettings = null;
			}

			if (mnuLogging != null) {
				mnuLogging.Dispose ();
				mnuLogging = null;
			}

			if (mnuRecording != null) {
				mnuRecording.Dispose ();
				mnuRecording = null;
			}

			if (mnuToggle != null) {
				mnuToggle.Dispose ();
				mnuToggle = null;
			}

			if (searchField != null) {
				searchField.Dispose ();
				searchField = null;
			}

			if (svSessionLogs != null) {
				svSessionLogs.Dispose ();
				svSessionLogs = null;
			}

			if (svSessionLogsLeft != null) {
				svSessionLogsLeft.Dispose ();
				svSessionLogsLeft = null;
			}

			if (tvSessionLogs != null) {
				tvSessionLogs.Dispose ();
				tvSessionLogs = null;
			}

			if (txtLog != null) {
				txtLog.Dispose ();
				txtLog = null;
			}
		}
	}
}
