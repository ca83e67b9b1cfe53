/*
 * Sets up the macOS session manager's tool, tree-view, VPN and view menu items, and routes native
 * menu actions to shared click handlers. Each Init method sets an item's icon, its identifier from
 * RibbonToolMenuItems Fullname(), its localized text and sometimes a Tag. It also gives the item a
 * Command whose Target is this manager and whose Handler is a click method, then nests items under
 * drop-down parents with AddRange. Each Foundation.Export method receives a native selector call
 * and forwards it to an (object, EventArgs) overload with a null sender, so native and managed
 * callers share one body. The add-entry handlers build a ConnectionItemListViewModel that enables
 * one category of types and hand it to AddConnection.
 */
#region Using assemblies

using Client;
using System;
using System.Collections.Generic;

#endregion

namespace Daldevel.RemoteDesktopManager.Managers
{
	public partial class SessionMenuManager : BaseMenuManager
	{
		/// <summary>
		/// Configures the Tools group and its items, but only in the Remote Desktop Manager
		/// edition. MnuTerminalSessions, MnuServerHomePage and MnuServerRemoteManagement are
		/// configured here but are not placed in the Tools drop-down by this method.
		/// </summary>
		private void InitToolMenus()
		{
			// When the edition check fails, nothing below runs, so every item in this method keeps
			// whatever state it had before, including MnuServerHomePage, which InitViewMenus later
			// nests under MnuWebManagement.
			if (!ApplicationManager.IsRemoteDesktopManager)
				return;

			MnuToolsGroup.Name = RibbonToolMenuItems.ToolsGroup.Fullname();
			MnuToolsGroup.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuToolsGroup;
			// The group uses emptySelector instead of a click method; it exists to host the
			// drop-down below.
			MnuToolsGroup.Command = new Command { Handler = emptySelector, Target = this };
			// The array order is the display order: inventory report, separator, Wake-on-LAN,
			// separator, then the three ping and trace items. The items are added before their
			// properties are assigned further down.
			MnuToolsGroup.DropDownItems.AddRange(new[] { MnuInventoryReport, SepTools1, MnuWakeOnLan, SepTools2, MnuContinuousPingConnection, MnuPingConnection, MnuTraceRouteConnection });

			MnuInventoryReport.SvgName = SvgNames.InventoryReport;
			MnuInventoryReport.Name = RibbonToolMenuItems.InventoryReport.Fullname();
			MnuInventoryReport.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuInventoryReport;
			// The Tag carries the AppAction value for the item. Not every item here sets one;
			// MnuContinuousPingConnection, for example, gets no Tag.
			MnuInventoryReport.Tag = AppAction.InventoryReport;
			MnuInventoryReport.Command = new Command { Target = this, Handler = MnuInventoryReport_Click };

			// Unlike its neighbours, this item takes a LargeImage bitmap from ImageResources
			// rather than an SvgName.
			MnuTerminalSessions.LargeImage = ImageResources.RibbonTerminalServicesLarge;
			MnuTerminalSessions.Name = RibbonToolMenuItems.TerminalSessions.Fullname();
			MnuTerminalSessions.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuTerminalSessions;
			MnuTerminalSessions.Tag = AppAction.TerminalSessions;
			MnuTerminalSessions.Command = new Command { Target = this, Handler = MnuTerminalSessions_Click };

			// The home page item is built here, but its parent is MnuWebManagement, wired at the
			// end of InitViewMenus.
			MnuServerHomePage.SvgName = SvgNames.Home;
			MnuServerHomePage.Name = RibbonToolMenuItems.ServerHomePage.Fullname();
			MnuServerHomePage.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuServerHomePage;
			MnuServerHomePage.Tag = AppAction.ServerHomePage;
			MnuServerHomePage.Command = new Command { Target = this, Handler = MnuServerHomePage_Click };

			MnuServerRemoteManagement.SvgName = SvgNames.HomeManagement;
			MnuServerRemoteManagement.Name = RibbonToolMenuItems.ServerRemoteManagement.Fullname();
			MnuServerRemoteManagement.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuServerRemoteManagement;
			MnuServerRemoteManagement.Tag = AppAction.ServerRemoteManagement;
			MnuServerRemoteManagement.Command = new Command { Target = this, Handler = MnuServerRemoteManagement_Click };

			MnuPingConnection.SvgName = SvgNames.Ping;
			MnuPingConnection.Name = RibbonToolMenuItems.PingConnection.Fullname();
			MnuPingConnection.Tag = AppAction.PingConnection;
			MnuPingConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPingConnection;
			MnuPingConnection.Command = new Command { Target = this, Handler = MnuPingConnection_Click };

			// No Tag is assigned here, unlike the single ping and trace route items around it.
			MnuContinuousPingConnection.SvgName = SvgNames.PingContinuously;
			MnuContinuousPingConnection.Name = RibbonToolMenuItems.ContinuousPingConnection.Fullname();
			MnuContinuousPingConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuContinuousPingConnection;
			MnuContinuousPingConnection.Command = new Command { Target = this, Handler = MnuContinuousPingConnection_Click };

			MnuTraceRouteConnection.SvgName = SvgNames.TraceRoute;
			MnuTraceRouteConnection.Name = RibbonToolMenuItems.TraceRouteConnection.Fullname();
			MnuTraceRouteConnection.Tag = AppAction.TraceRouteConnection;
			MnuTraceRouteConnection.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuTraceRouteConnection;
			MnuTraceRouteConnection.Command = new Command { Target = this, Handler = MnuTraceRouteConnection_Click };

			MnuWakeOnLan.SvgName = SvgNames.WakeOnLan;
			MnuWakeOnLan.Name = RibbonToolMenuItems.WakeOnLan.Fullname();
			MnuWakeOnLan.Tag = AppAction.WakeOnLan;
			MnuWakeOnLan.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuWakeOnLan;
			MnuWakeOnLan.Command = new Command { Target = this, Handler = MnuWakeOnLan_Click };
		}

		/// <summary>
		/// Sets up the expand-all and collapse-all commands without any edition check. Neither item
		/// gets a Tag, and neither is attached to a parent in this method.
		/// </summary>
		private void InitTreeViewMenus()
		{
			MnuExpandAll.SvgName = SvgNames.ExpandAll;
			MnuExpandAll.Name = RibbonToolMenuItems.ExpandAll.Fullname();
			MnuExpandAll.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuExpandAll;
			MnuExpandAll.Command = new Command { Target = this, Handler = MnuExpandAll_Click };

			MnuCollapseAll.SvgName = SvgNames.CollapseAll;
			MnuCollapseAll.Name = RibbonToolMenuItems.CollapseAll.Fullname();
			MnuCollapseAll.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuCollapseAll;
			MnuCollapseAll.Command = new Command { Target = this, Handler = MnuCollapseAll_Click };
		}

		/// <summary>
		/// Builds the VPN drop-down. Its order is: open without VPN, open with VPN, a separator,
		/// then close VPN.
		/// </summary>
		private void InitVPNMenus()
		{
			MnuVPN.SvgName = SvgNames.VPN;
			MnuVPN.Name = RibbonToolMenuItems.VPN.Fullname();
			MnuVPN.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuVPN;
			MnuVPN.DropDownItems.AddRange(new[] { MnuOpenNoVPN, MnuVPNOpen, SepVPN, MnuVPNClose });

			MnuOpenNoVPN.SvgName = SvgNames.VPNNo;
			MnuOpenNoVPN.Name = RibbonToolMenuItems.OpenNoVPN.Fullname();
			MnuOpenNoVPN.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuOpenNoVPN;
			MnuOpenNoVPN.Command = new Command { Target = this, Handler = MnuOpenNoVPN_Click };

			MnuVPNOpen.SvgName = SvgNames.VPNOpen;
			MnuVPNOpen.Name = RibbonToolMenuItems.VPNOpen.Fullname();
			MnuVPNOpen.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuVPNOpen;
			// TextRibbon gets its own resource string, separate from Text. Only the open and close
			// VPN items set it; MnuOpenNoVPN and MnuVPN do not.
			MnuVPNOpen.TextRibbon = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuVPNOpen_Ribbon;
			MnuVPNOpen.Command = new Command { Target = this, Handler = MnuVPNOpen_Click };

			MnuVPNClose.SvgName = SvgNames.VPNClose;
			MnuVPNClose.Name = RibbonToolMenuItems.VPNClose.Fullname();
			MnuVPNClose.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuVPNClose;
			MnuVPNClose.TextRibbon = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuVPNClose_Ribbon;
			MnuVPNClose.Command = new Command { Target = this, Handler = MnuVPNClose_Click };
		}

		/// <summary>
		/// Configures every View entry first and nests them at the end. The parent items MnuView,
		/// MnuViewRemoteTools, MnuWebManagement and MnuViewConsoleManagement get only Name and Text
		/// and no Command, because selecting them opens their sub-items. The leaves each get a
		/// click Command.
		/// </summary>
		private void InitViewMenus()
		{
			MnuView.Name = RibbonToolMenuItems.View.Fullname();
			MnuView.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuView;

			MnuViewRemoteTools.Name = RibbonToolMenuItems.RemoteTools.Fullname();
			MnuViewRemoteTools.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRemoteTools;

			MnuWebManagement.Name = RibbonToolMenuItems.WebManagement.Fullname();
			MnuWebManagement.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuWebManagement;

			MnuViewConsoleManagement.Name = RibbonToolMenuItems.ConsoleManagement.Fullname();
			MnuViewConsoleManagement.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuConsoleManagement;

			// MnuViewDetails is configured but is not put in any drop-down by this method. The
			// same holds for the terminal sessions style entries MnuViewXenServer,
			// MnuViewVMwareHostSystem, MnuViewInformation and MnuViewSessionLog below.
			MnuViewDetails.SvgName = SvgNames.Details;
			MnuViewDetails.Name = RibbonToolMenuItems.Details.Fullname();
			MnuViewDetails.Command = new Command { Target = this, Handler = MnuViewDetails_Click };
			MnuViewDetails.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewDetails;

			MnuViewTerminalServer.SvgName = SvgNames.TerminalServices;
			MnuViewTerminalServer.Name = RibbonToolMenuItems.TerminalServer.Fullname();
			MnuViewTerminalServer.Command = new Command { Target = this, Handler = MnuViewTerminalServer_Click };
			MnuViewTerminalServer.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewTerminalServer;

			MnuViewTodo.SvgName = SvgNames.Todo;
			MnuViewTodo.Name = RibbonToolMenuItems.Todo.Fullname();
			MnuViewTodo.Command = new Command { Target = this, Handler = MnuViewTodo_Click };
			MnuViewTodo.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewTodo;

			MnuViewHyperVServer.SvgName = SvgNames.HyperV;
			MnuViewHyperVServer.Name = RibbonToolMenuItems.HyperVServer.Fullname();
			MnuViewHyperVServer.Command = new Command { Target = this, Handler = MnuViewHyperVServer_Click };
			MnuViewHyperVServer.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewHyperVServer;
			
			MnuViewRemoteEvent.SvgName = SvgNames.RemoteEvent;
			MnuViewRemoteEvent.Name = RibbonToolMenuItems.RemoteEvent.Fullname();
			MnuViewRemoteEvent.Command = new Command { Target = this, Handler = MnuViewRemoteEvent_Click };
			MnuViewRemoteEvent.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteEvent;

			MnuViewRemoteProcess.SvgName = SvgNames.RemoteProcess;
			MnuViewRemoteProcess.Name = RibbonToolMenuItems.RemoteProcess.Fullname();
			MnuViewRemoteProcess.Command = new Command { Target = this, Handler = MnuViewRemoteProcess_Click };
			MnuViewRemoteProcess.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteProcess;

			MnuViewRemoteTask.SvgName = SvgNames.TaskScheduler;
			MnuViewRemoteTask.Name = RibbonToolMenuItems.RemoteTask.Fullname();
			MnuViewRemoteTask.Command = new Command { Target = this, Handler = MnuViewRemoteTask_Click };
			MnuViewRemoteTask.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteTask;

			MnuViewRemoteRegistry.SvgName = SvgNames.RemoteRegistry;
			MnuViewRemoteRegistry.Name = RibbonToolMenuItems.RemoteRegistry.Fullname();
			MnuViewRemoteRegistry.Command = new Command { Target = this, Handler = MnuViewRemoteRegistry_Click };
			MnuViewRemoteRegistry.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteRegistry;

			// The item is named MnuViewRemotePrinter while its identifier key is
			// RibbonToolMenuItems.RemotePrinters, in plural form; searches for one spelling will
			// not find the other.
			MnuViewRemotePrinter.SvgName = SvgNames.Print;
			MnuViewRemotePrinter.Name = RibbonToolMenuItems.RemotePrinters.Fullname();
			MnuViewRemotePrinter.Command = new Command { Target = this, Handler = MnuViewRemotePrinter_Click };
			MnuViewRemotePrinter.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemotePrinter;

			MnuViewRemoteProgram.SvgName = SvgNames.Program;
			MnuViewRemoteProgram.Name = RibbonToolMenuItems.RemoteProgram.Fullname();
			MnuViewRemoteProgram.Command = new Command { Target = this, Handler = MnuViewRemoteProgram_Click };
			MnuViewRemoteProgram.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteProgram;

			MnuViewRemoteService.SvgName = SvgNames.RemoteService;
			MnuViewRemoteService.Name = RibbonToolMenuItems.RemoteService.Fullname();
			MnuViewRemoteService.Command = new Command { Target = this, Handler = MnuViewRemoteService_Click };
			MnuViewRemoteService.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteService;

			MnuViewRemoteShare.SvgName = SvgNames.RemoteShare;
			MnuViewRemoteShare.Name = RibbonToolMenuItems.RemoteShare.Fullname();
			MnuViewRemoteShare.Command = new Command { Target = this, Handler = MnuViewRemoteShare_Click };
			MnuViewRemoteShare.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewRemoteShare;

			MnuViewXenServer.SvgName = SvgNames.XenServer; 
			MnuViewXenServer.Name = RibbonToolMenuItems.XenServer.Fullname();
			MnuViewXenServer.Command = new Command { Target = this, Handler = MnuViewXenServer_Click };
			MnuViewXenServer.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewXenServer;
			
			MnuViewVMwareHostSystem.SvgName = SvgNames.VMWare;
			MnuViewVMwareHostSystem.Name = RibbonToolMenuItems.VMwareHostSystem.Fullname();
			MnuViewVMwareHostSystem.Command = new Command { Target = this, Handler = MnuViewVMwareHostSystem_Click };
			MnuViewVMwareHostSystem.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewVMwareHostSystem;
			
			MnuViewPasswordHistory.SvgName = SvgNames.PasswordHistory; 
			MnuViewPasswordHistory.Name = RibbonToolMenuItems.PasswordHistory.Fullname();
			MnuViewPasswordHistory.Command = new Command { Target = this, Handler = MnuViewPasswordHistory_Click };
			MnuViewPasswordHistory.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewPasswordHistory;

			// The handler name has no underscore, MnuViewConnectionHistoryClick, unlike most
			// handlers here, so a search for "_Click" misses it.
			MnuViewConnectionHistory.SvgName = SvgNames.EntryHistory;
			MnuViewConnectionHistory.Name = RibbonToolMenuItems.ConnectionHistory.Fullname();
			MnuViewConnectionHistory.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewConnectionHistory;
			MnuViewConnectionHistory.Command = new Command { Target = this, Handler = MnuViewConnectionHistoryClick };

			MnuViewInformation.SvgName = SvgNames.Information; 
			MnuViewInformation.Name = RibbonToolMenuItems.Information.Fullname();
			MnuViewInformation.Command = new Command { Target = this, Handler = MnuViewInformation_Click };
			MnuViewInformation.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewInformation;

			MnuViewAttachments.SvgName = SvgNames.Attachment;
			MnuViewAttachments.Name = RibbonToolMenuItems.Attachments.Fullname();
			MnuViewAttachments.Command = new Command { Target = this, Handler = MnuViewAttachments_Click };
			MnuViewAttachments.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewAttachments;


			// This item reuses the SharedLog icon, and its handler is named MnuViewSessionLogClick
			// with no underscore.
			MnuViewSessionLog.SvgName = SvgNames.SharedLog;
			MnuViewSessionLog.Name = RibbonToolMenuItems.SessionLog.Fullname();
			MnuViewSessionLog.Command = new Command { Target = this, Handler = MnuViewSessionLogClick };
			MnuViewSessionLog.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuViewSessionLog;

			MnuView.DropDownItems.AddRange(new[] { MnuViewAttachments, MnuViewPasswordHistory, MnuViewConnectionHistory, MnuViewTodo, SepViewManagement, MnuViewConsoleManagement, MnuViewRemoteTools });
			// The remote-tools submenu order is event, printer, process, program, service, share,
			// registry, task. This order differs from the order in which the items were configured
			// above.
			MnuViewRemoteTools.DropDownItems.AddRange(new[] { MnuViewRemoteEvent, MnuViewRemotePrinter, MnuViewRemoteProcess, MnuViewRemoteProgram, MnuViewRemoteService, MnuViewRemoteShare, MnuViewRemoteRegistry, MnuViewRemoteTask });
			// Console management holds only the Hyper-V and terminal server viewers.
			MnuViewConsoleManagement.DropDownItems.AddRange(new[] { MnuViewHyperVServer, MnuViewTerminalServer });
			// MnuServerHomePage gets its icon, text and command only in InitToolMenus. If the
			// edition check there returned early, the item is nested here with none of those set.
			MnuWebManagement.DropDownItems.AddRange(new[] { MnuServerHomePage });
		}

		/// <summary>
		/// The exported selector name ends in a colon, which marks a one-argument Objective-C
		/// action. The native sender is discarded, and the managed overload receives null and a
		/// fresh EventArgs.
		/// </summary>
		[Foundation.Export("MnuAddApplicationTool_Click:")]
		void MnuAddApplicationTool_Click(Foundation.NSObject sender)
		{
			MnuAddApplicationTool_Click(null, new EventArgs());
		}
		/// <summary>
		/// Application tools skip the type-picker view model and go straight to
		/// AddFromConnectionType with ConnectionType.ApplicationTool.
		/// </summary>
		void MnuAddApplicationTool_Click(object sender, EventArgs e)
		{
			AddFromConnectionType(ConnectionType.ApplicationTool);
		}

		[Foundation.Export("MnuAddAttachment_Click:")]
		void MnuAddAttachment_Click(Foundation.NSObject sender)
		{
			MnuAddAttachment_Click(null, new EventArgs());
		}

		void MnuAddAttachment_Click(object sender, EventArgs e)
        {
			// Attaches to Source.CurrentConnectionWithGroup and passes null as the second argument
			// to AttachmentManager.AddAttachment.
			var result = AttachmentManager.AddAttachment(Source.CurrentConnectionWithGroup, null);
		}

		[Foundation.Export("MnuAddConnection_Click:")]
		void MnuAddConnection_Click(Foundation.NSObject sender)
		{
			MnuAddConnection_Click(null, new EventArgs());
		}

		void MnuAddConnection_Click(object sender, EventArgs e)
		{
			// Only CanLoadSessionTypes is true, so the picker offers session types alone. AddOnly
			// is true while ImportOnly, IsChild and CanShowGeneral are false. The options then go
			// to AddConnection with false as the second argument.
			var options = new ConnectionItemListViewModel
			{
				CanLoadDocumentTypes = false,
				CanLoadContactTypes = false,
				CanLoadCredentialTypes = false,
				CanLoadDataEntryTypes = false,
				CanLoadDataEntryTemplates = false,
				CanLoadGroupTypes = false,
				CanLoadImportTypes = false,
				CanLoadSessionScriptToolTypes = false,
				CanLoadSessionTypes = true,
				CanLoadSyncTypes = false,
				CanLoadTemplates = false,
				CanLoadVPNTypes = false,
				CanShowGeneral = false,
				ImportOnly = false,
				IsChild = false,
				AddOnly = true
			};

			AddConnection(options, false);
		}

		[Foundation.Export("MnuAddContact_Click:")]
		void MnuAddContact_Click(Foundation.NSObject sender)
		{
			MnuAddContact_Click(null, new EventArgs());
		}
		void MnuAddContact_Click(object sender, EventArgs e)
		{
			// This is the same option set as MnuAddConnection_Click except that
			// CanLoadContactTypes is the only true type flag. A change to the shared flags must be
			// repeated in each of these handlers.
			var options = new ConnectionItemListViewModel
			{
				CanLoadDocumentTypes = false,
				CanLoadContactTypes = true,
				CanLoadCredentialTypes = false,
				CanLoadDataEntryTypes = false,
				CanLoadDataEntryTemplates = false,
				CanLoadGroupTypes = false,
				CanLoadImportTypes = false,
				CanLoadSessionScriptToolTypes = false,
				CanLoadSessionTypes = false,
				CanLoadSyncTypes = false,
				CanLoadTemplates = false,
				CanLoadVPNTypes = false,
				CanShowGeneral = false,
				ImportOnly = false,
				IsChild = false,
				AddOnly = true
			};

			AddConnection(options, false);
		}

		[Foundation.Export("MnuAddCredential_Click:")]
		void MnuAddCredential_Click(Foundation.NSObject sender)
		{
			MnuAddCredential_Click(null, new EventArgs());
		}
		void MnuAddCredential_Click(object sender, EventArgs e)
		{
			// Credential variant: only CanLoadCredentialTypes is true, and the other fields match
			// the session and contact handlers.
			var options = new ConnectionItemListViewModel
			{
				CanLoadDocumentTypes = false,
				CanLoadContactTypes = false,
				CanLoadCredentialTypes = true,
				CanLoadDataEntryTypes = false,
				CanLoadDataEntryTemplates = false,
				CanLoadGroupTypes = false,
				CanLoadImportTypes = false,
				CanLoadSessionScriptToolTypes = false,
				CanLoadSessionTypes = false,
				CanLoadSyncTypes = false,
				CanLoadTemplates = false,
				CanLoadVPNTypes = false,
				CanShowGeneral = false,
				ImportOnly = false,
				IsChild = false,
				AddOnly = true
			};

			AddConnection(options, false);
		}

		[Foundation.Export("MnuAddDataEntry_Click:")]
		void MnuAddDataEntry_Click(Foundation.NSObject sender)
		{
			MnuAddDataEntry_Click(null, new EventArgs());
		}
		void MnuAddDataEntry_Click(object sender, EventArgs e)
		{
			// Data-entry variant: only CanLoadDataEntryTypes is true. CanLoadDataEntryTemplates
			// stays false, so templates are not listed alongside the entry types.
			var options = new ConnectionItemListViewModel
			{
				CanLoadDocumentTypes = false,
				CanLoadContactTypes = false,
				CanLoadCredentialTypes = false,
				CanLoadDataEntryTypes = true,
				CanLoadDataEntryTemplates = false,
				CanLoadGroupTypes = false,
				CanLoadImportTypes = false,
				CanLoadSessionScriptToolTypes = false,
				CanLoadSessionTypes = false,
				CanLoadSyncTypes = false,
				CanLoadTemplates = false,
				CanLoadVPNTypes = false,
				CanShowGeneral = false,
				ImportOnly = false,
				IsChild = false,
				AddOnly = true
			};

			AddConnection(options, false);
		}

		/// <summary>
		/// Native entry point for adding a document. Like the other exported methods, it drops the
		/// native sender and forwards null with a new EventArgs to the managed overload.
		/// </summary>
		[Foundation.Export("MnuAddDocument_Click:")]
		void MnuAddDocument_Click(Foundation.NSObject sender)
		{
			MnuAddDocument_Click(null, new EventArgs());
		}
	}
}
