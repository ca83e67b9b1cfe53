#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedGlobalLogListController
	{
		[Outlet]
		AppKit.NSArrayController acLogEntries { get; set; }

		[Outlet]
		AppKit.NSMenu logContextMenu { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcActiveTime { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcConnectionName { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcConnectionType { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcDatabaseUsername { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcDuration { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcEndDate { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcGroup { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcLogDate { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcMachine { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcMessage { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcOnCloseComment { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcOnOpenPrompt { get; set; }

		[Outlet]
		AppKit.NSTableColumn tcUserName { get; set; }

		[Outlet]
		AppKit.NSTableView tvLogEntries { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (logContextMenu != null) {
				logContextMenu.Dispose ();
				logContextMenu = null;
			}

			if (tvLogEntries != null) {
				tvLogEntries.Dispose ();
				tvLogEntries = null;
			}

			if (acLogEntries != null) {
				acLogEntries.Dispose ();
				acLogEntries = null;
			}

			if (tcActiveTime != null) {
				tcActiveTime.Dispose ();
				tcActiveTime = null;
			}

			if (tcConnectionName != null) {
				tcConnectionName.Dispose ();
				tcConnectionName = null;
			}

			if (tcConnectionType != null) {
				tcConnectionType.Dispose ();
				tcConnectionType = null;
			}

			if (tcDatabaseUsername != null) {
				tcDatabaseUsername.Dispose ();
				tcDatabaseUsername = null;
			}

			if (tcDuration != null) {
				tcDuration.Dispose ();
				tcDuration = null;
			}

			if (tcEndDate != null) {
				tcEndDate.Dispose ();
				tcEndDate = null;
			}

			if (tcGroup != null) {
				tcGroup.Dispose ();
				tcGroup = null;
			}

			if (tcLogDate != null) {
				tcLogDate.Dispose ();
				tcLogDate = null;
			}

			if (tcMachine != null) {
				tcMachine.Dispose ();
				tcMachine = null;
			}

			if (tcMessage != null) {
				tcMessage.Dispose ();
				tcMessage = null;
			}

			if (tcOnCloseComment != null) {
				tcOnCloseComment.Dispose ();
				tcOnCloseComment = null;
			}

			if (tcOnOpenPrompt != null) {
				tcOnOpenPrompt.Dispose ();
				tcOnOpenPrompt = null;
			}

			if (tcUserName != null) {
				tcUserName.Dispose ();
				tcUserName = null;
			}
		}
	}
}
#pragma warning restore 1591
