/*
 * Lists the virtual machines of the XenServer host named by the connection and lets the user
 * start, suspend, resume, shut down, reboot, hard shut down or hard reboot the selected one.
 * Refresh fetches the host data and a session on a background task, using the connection's
 * credentials, and stores them in shared fields. LoadFarms then rebuilds the table on the UI
 * thread and restores the previous selection by name. Each operation button asks for confirmation,
 * sends the request through the stored session, and calls Refresh. While a refresh runs,
 * canRefresh disables the operation and refresh buttons, and a one-shot timer re-arms after each
 * refresh when auto-refresh is on.
 */
using System;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Citrix;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.XenServer;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System.Timers;
using System.Linq;
using System.Threading.Tasks;
using AppKit;

namespace Client
{
	[Register("EmbeddedXenServerVirtualMachinesViewController")]
	public class EmbeddedXenServerVirtualMachinesViewController : BaseEmbeddedViewController, INSMenuDelegate
	{
		/// <summary>
		/// Written together with _xenSession by the background part of Refresh. LoadFarms shows
		/// nothing when either is null.
		/// </summary>
		private XenServerHost _xenServerHost;
		private XenAPI.Session _xenSession;
		/// <summary>
		/// The interval is 30000 ms, or 30 seconds. AwakeFromNib sets AutoReset to false, so the
		/// timer fires once for each arming.
		/// </summary>
		private readonly Timer _autoRefreshTimer = new Timer(30000);

		#region Construction

		public EmbeddedXenServerVirtualMachinesViewController(nint handle) : base(handle)
		{
		}

		public EmbeddedXenServerVirtualMachinesViewController(EmbeddedConnectionResult result) : base(result, Resources.NibXenServerVirtualMachines)
		{
		}

		#endregion

		#region Properties

		public new EmbeddedXenServerVirtualMachinesView View => (EmbeddedXenServerVirtualMachinesView)base.View;

		/// <summary>
		/// Stored in the persisted options. The change notifications keep the menu item's bound
		/// state in sync. The timer is armed only when no refresh is running, so turning the option
		/// on during a refresh leaves arming to the end of Refresh.
		/// </summary>
		[Export("autoRefresh")]
		bool AutoRefresh
		{
			get => OptionManager.Options.AutoRefreshXenServerVirtualMachines;
			set
			{
				WillChangeValue("autoRefresh");
				OptionManager.Options.AutoRefreshXenServerVirtualMachines = value;
				DidChangeValue("autoRefresh");

				_autoRefreshTimer.Enabled = value && _canRefresh;
			}
		}

		private bool _canRefresh = true;
		
		/// <summary>
		/// Stays false from the start of Refresh until its UI-thread completion. Every operation
		/// button binds it as enabled2, and the refresh button binds it as enabled.
		/// </summary>
		[Export("canRefresh")]
		bool CanRefresh
		{
			get => _canRefresh;
			set
			{
				WillChangeValue("canRefresh");
				_canRefresh = value;
				DidChangeValue("canRefresh");
			}
		}

		private string _hostBinding;
		/// <summary>
		/// Exposed for key-value binding and set once in AwakeFromNib from Connection.Host.
		/// </summary>
		[Export("host")]
		private string Host
		{
			get => _hostBinding;
			set
			{
				WillChangeValue("host");
				_hostBinding = value;
				DidChangeValue("host");
			}
		}

		/// <summary>
		/// Reads the controller's selected objects through ThreadManager.InvokeAndReturn. It yields
		/// the wrapped virtual machine of the first selected row, or null when nothing is selected
		/// or the object is not a XenServerVirtualMachineModel.
		/// </summary>
		XenServerVirtualMachine SelectedVirtualMachine => ThreadManager.InvokeAndReturn(() => virtualMachinesArrayController.SelectedObjects, false)?.FirstOrDefault() is XenServerVirtualMachineModel model ? model.XenServerVirtualMachine : null;

		[Outlet]
		ActionBar actionBar { get; set; }

		[Outlet]
		NSArrayController virtualMachinesArrayController { get; set; }

		[Outlet]
		NSTableView virtualMachinesTableView { get; set; }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			Host = Connection?.Host;

			actionBar.TranslatesAutoresizingMaskIntoConstraints = false;

			// Cocoa ANDs multiple enabled bindings. Each button is therefore usable only when the
			// selected row's state key is true and no refresh is running.
			var startButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Start:"), Resources.PlayTemplate, UIResources.butStart);
				startButton.Bind("enabled", virtualMachinesArrayController, "selection.isOff", null);
				startButton.Bind("enabled2", this, "canRefresh", null);

			var suspendButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Suspend:"), Resources.SuspendServiceTemplate, UIResources.butSuspend);
				suspendButton.Bind("enabled", virtualMachinesArrayController, "selection.canOperationSuspend", null);
				suspendButton.Bind("enabled2", this, "canRefresh", null);

			var resumeButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Resume:"), Resources.ConnectTemplate, UIResources.butResume);
				resumeButton.Bind("enabled", virtualMachinesArrayController, "selection.isSuspended", null);
				resumeButton.Bind("enabled2", this, "canRefresh", null);

			var shutdownButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Shutdown:"), Resources.ShutdownTemplate, UIResources.butShutdown);
				// Shutdown, reboot and both hard variants share the isOn requirement.
				shutdownButton.Bind("enabled", virtualMachinesArrayController, "selection.isOn", null);
				shutdownButton.Bind("enabled2", this, "canRefresh", null);

			var rebootButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Reboot:"), Resources.RestartTemplate, UIResources.butReboot);
				rebootButton.Bind("enabled", virtualMachinesArrayController, "selection.isOn", null);
				rebootButton.Bind("enabled2", this, "canRefresh", null);

			var hardShutdownButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("HardShutdown:"), Resources.DisconnectTemplate, UIResources.butHardShutdown);
				hardShutdownButton.Bind("enabled", virtualMachinesArrayController, "selection.isOn", null);
				hardShutdownButton.Bind("enabled2", this, "canRefresh", null);

			var hardRebootButton = actionBar.AddActionButton(this, new ObjCRuntime.Selector("HardReboot:"), Resources.ResetTemplate, UIResources.butHardReboot);
				hardRebootButton.Bind("enabled", virtualMachinesArrayController, "selection.isOn", null);
				hardRebootButton.Bind("enabled2", this, "canRefresh", null);

			var autoRefreshButton = new Controls.ActionBar.MenuItem(UIResources.lblAutoRefresh, null);
				// Toggling the menu item writes through the AutoRefresh setter, which saves the
				// option and arms or stops the timer.
				autoRefreshButton.NativeItem.Bind("state", this, "autoRefresh", null);

			var optionsButton = actionBar.AddMenuButton(NSImage.ImageNamed(NSImageName.ActionTemplate), autoRefreshButton);

			var refreshButton = actionBar.AddActionButton((_, __) => Refresh(), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);
				refreshButton.Bind("enabled", this, "canRefresh", null);

			// With a single shot, a timer-driven refresh cannot fire again until Refresh re-arms
			// the timer in its finally block.
			_autoRefreshTimer.AutoReset = false;

			_autoRefreshTimer.Elapsed += (sender, e) =>
			{
				Refresh();
			};

			// This is the initial arming. The Refresh call below re-arms it again once loading
			// finishes.
			_autoRefreshTimer.Enabled = AutoRefresh;

			Refresh();
		}

		[Export("menu:willHighlightItem:")]
		public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
		{
		}

		/// <summary>
		/// Selects the row under a right-click so the menu's actions apply to it. ClickedRow is -1
		/// when the click misses every row, and then the current selection is kept.
		/// </summary>
		[Export("menuWillOpen:")]
		public void MenuWillOpen(NSMenu menu)
		{
			var index = virtualMachinesTableView.ClickedRow;

			if (index >= 0) virtualMachinesArrayController.SelectionIndexes = new NSIndexSet(index);
		}

		/// <summary>
		/// Runs on the UI thread inside Refresh's completion. The selected name is captured before
		/// Clear, because clearing drops the selection.
		/// </summary>
		void LoadFarms()
		{
			var name = SelectedVirtualMachine?.Name;
			virtualMachinesArrayController.Clear();

			if (_xenSession == null || _xenServerHost == null)
				return;

			// A host with zero machines gets a message instead of an empty table.
			if (_xenServerHost.VirtualMachines.Count < 1)
			{
				Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveVirtualMachinesYourCredential);
				return;
			}


			virtualMachinesArrayController.AddObjects(NSArray.FromNSObjects(_xenServerHost.VirtualMachines.Select(x => new XenServerVirtualMachineModel(x)).ToArray()));
			// Clears any default selection before the name lookup below.
			virtualMachinesArrayController.SelectionIndexes = new NSIndexSet();
			
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			
			// Searches arranged order, so the index matches the table's sorting. For example, if
			// the previous selection was at arranged position 3, index set {3} is selected, and
			// the first matching name wins.
			var enumerable = virtualMachinesArrayController.ArrangedObjects().Cast<XenServerVirtualMachineModel>().ToArray();

			for (var i = 0; i < enumerable.Length; i++)
			{
				if (enumerable[i] is null) continue;
				if (enumerable[i].Name != name) continue;

				virtualMachinesArrayController.SelectionIndexes = new NSIndexSet(i);
				break;
			}
		}

		/// <summary>
		/// Disables the buttons first, then fetches on a thread-pool task. The finally block
		/// ensures LoadFarms runs and CanRefresh returns to true even if credential extraction or
		/// the fetch throws, so the UI is not left disabled.
		/// </summary>
		void Refresh()
		{
			ThreadManager.Invoke((() => { CanRefresh = false; }));

			Task.Run(() =>
			{
				try
				{
					XenServerHost host = null;
					XenAPI.Session session = null;
					string error = null;

					string username = ConnectionManager.ExtractUserName(Connection, false);
					string password = ConnectionManager.ExtractPassword(Connection, false);
					// Both locals start as null and are stored afterwards as they are. If the call
					// sets neither, the previous data is cleared and LoadFarms shows an empty
					// table.
					XenServerManager.SafeGetData(Connection.Host, Connection.HostPort, username, password, ref session, ref host, out error);

					_xenServerHost = host;
					_xenSession = session;
				}
				finally
				{
					ThreadManager.Invoke(() =>
					{
						LoadFarms();
						CanRefresh = true;
					});

					// Runs on the background thread after the UI update is queued. It re-arms the
					// one-shot timer only if auto-refresh is on.
					_autoRefreshTimer.Enabled = AutoRefresh;
				}
			});
		}

		/// <summary>
		/// Each operation follows the same pattern. It returns when nothing is selected and asks
		/// for confirmation on the calling thread. It then sends the request for the selected
		/// machine on a background task and refreshes so the new power state and button states
		/// appear.
		/// </summary>
		[Action("HardReboot:")]
		void HardReboot(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.HardRebootXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.hard_reboot);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Uses the hard_shutdown operation and is enabled only for running machines.
		/// </summary>
		[Action("HardShutdown:")]
		void HardShutdown(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.HardShutdownXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.hard_shutdown);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Uses clean_reboot, unlike the hard_reboot used by HardReboot.
		/// </summary>
		[Action("Reboot:")]
		void Reboot(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.CleanRebootXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.clean_reboot);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Enabled by binding only when the selection is suspended.
		/// </summary>
		[Action("Resume:")]
		void Resume(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.ResumeXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.resume);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Uses clean_shutdown, unlike the hard_shutdown used by HardShutdown.
		/// </summary>
		[Action("Shutdown:")]
		void Shutdown(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.CleanShutdownXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.clean_shutdown);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Enabled only when the selection is off.
		/// </summary>
		[Action("Start:")]
		void Start(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.StartHyperVMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.start);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Enabled only when the model reports canOperationSuspend.
		/// </summary>
		[Action("Suspend:")]
		void Suspend(NSObject sender)
		{
			if (SelectedVirtualMachine == null)
				return;

			if (Kernel.UIService.ShowConfirmationMessage(MsgResources.SuspendXenServerVirtualMachine))
			{
				Task.Run(() =>
				{
					var res = XenServerManager.RequestOperation(_xenSession, SelectedVirtualMachine, XenAPI.vm_operations.suspend);
					Refresh();
				});
			}
		}

		/// <summary>
		/// Disposes each outlet and sets it to null, so a repeated call skips objects already
		/// released.
		/// </summary>
		void Free()
		{
			if (actionBar != null)
			{
				actionBar.Dispose();
				actionBar = null;
			}

			if (virtualMachinesArrayController != null)
			{
				virtualMachinesArrayController.Dispose();
				virtualMachinesArrayController = null;
			}

			if (virtualMachinesTableView != null)
			{
				virtualMachinesTableView.Dispose();
				virtualMachinesTableView = null;
			}
		}

		#endregion
	}
}
