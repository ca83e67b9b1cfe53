using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Scaffolds;
using Daldevel.Images;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The EmbeddedTerminalSessionsViewController class.
	/// </summary>
	/// <remarks>
	/// Inherits from <see cref="Daldevel.RemoteDesktopManager.BaseEmbeddedViewController" />.
	/// </remarks>
	[Foundation.RegisterAttribute("EmbeddedTerminalSessionsViewController")]
	public class EmbeddedTerminalSessionsViewController: BaseEmbeddedViewController
	{
		#region Fields

		string host;
		string hostDomain;
		bool hostEnabled;
		string hostPassword;
		string hostUsername;
		bool isRDPConnection;

		/// <summary>
		/// System.Boolean.
		/// </summary>		
		bool isSilent = false;
		string serverName;
		Client.Scaffolds.TerminalSessionProcessModel[] processModels;
		NSIndexSet selectedSessionsIndexes;
		Client.Scaffolds.TerminalSessionModel selection;
		ServerSessions server;
		Client.Scaffolds.TerminalSessionModel[] sessionModels;

		readonly System.Timers.Timer autoRefreshSessionListTimer = new System.Timers.Timer(250);
		readonly System.Timers.Timer delayedEventsTimer = new System.Timers.Timer(1000);

		/// <summary>
		/// System.Boolean.
		/// </summary>		
		bool autoRefresh = true;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EmbeddedTerminalSessionsViewController" /> class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public EmbeddedTerminalSessionsViewController(nint handle) : base (handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmbeddedTerminalSessionsViewController" /> class.
		/// </summary>
		public EmbeddedTerminalSessionsViewController() : base ("EmbeddedTerminalSessionsViewController")
		{
		}

		#endregion Constructors

		#region Outlets

		[Outlet]
		Client.Controls.ActionBar abActions { get; set; }

		[Outlet]
		AppKit.NSArrayController acProcesses { get; set; }

		[Outlet]
		AppKit.NSArrayController acSessions { get; set; }

		[Outlet]
		AppKit.NSTableView tvProcesses { get; set; }

		[Outlet]
		AppKit.NSMenu tvProcessesMenu { get; set; }

		[Outlet]
		AppKit.NSTableView tvSessions { get; set; }

		[Outlet]
		AppKit.NSMenu tvSessionsMenu { get; set; }

		[Outlet]
		AppKit.NSScrollView tvSessionsScrollView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (acProcesses != null)
			{
				acProcesses.Dispose();
				acProcesses = null;
			}

			if (acSessions != null)
			{
				acSessions.Dispose();
				acSessions = null;
			}

			if (tvProcesses != null)
			{
				tvProcesses.Dispose();
				tvProcesses = null;
			}

			if (tvProcessesMenu != null)
			{
				tvProcessesMenu.Dispose();
				tvProcessesMenu = null;
			}

			if (tvSessions != null)
			{
				tvSessions.Dispose();
				tvSessions = null;
			}

			if (tvSessionsMenu != null)
			{
				tvSessionsMenu.Dispose();
				tvSessionsMenu = null;
			}

			if (tvSessionsScrollView != null)
			{
				tvSessionsScrollView.Dispose();
				tvSessionsScrollView = null;
			}

			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}

		#endregion Outlets

		#region Properties

		/// <summary>
		/// Gets the current session.
		/// </summary>
		/// <value>The current session.</value>
		public Daldevel.RemoteDesktopManager.Business.TerminalSession CurrentSession
		{
			get
			{
				var model = CurrentSessionModel;

				return model?.TerminalSession;
			}
		}
		/// <summary>
		/// Gets the current session model.
		/// </summary>
		/// <value>The current session model.</value>
		public TerminalSessionModel CurrentSessionModel
		{
			get
			{
				return GetSelectedSession();
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="EmbeddedTerminalSessionsViewController"/> is silent.
		/// </summary>
		/// <value><c>true</c> if is silent; otherwise, <c>false</c>.</value>
		public bool IsSilent
		{
			get { return this.isSilent; }
			set { this.isSilent = value; }
		}
		/// <summary>
		/// Gets the strongly typed View.
		/// </summary>
		/// <value>The view.</value>
		public new EmbeddedTerminalSessionsView View
		{
			get
			{
				return (EmbeddedTerminalSessionsView)base.View;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="EmbeddedTerminalSessionsViewController"/> autoRefresh.
		/// </summary>
		/// <value><c>true</c> if autoRefresh; otherwise, <c>false</c>.</value>
		[Export("autoRefresh")]
		bool AutoRefresh_Export
		{
			get
			{
				return autoRefresh;
			}
			set
			{
				WillChangeValue("autoRefresh");
				this.autoRefresh = value;
				if (!this.isRDPConnection)
				{
					Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.AutoRefreshTerminalSessions = this.autoRefresh;
				}
				this.delayedEventsTimer.Enabled = this.autoRefresh;
				DidChangeValue("autoRefresh");
			}
		}
		/// <summary>
		/// Gets or sets the host.
		/// </summary>
		/// <value>The host.</value>
		[Export("host")]
		string Host_Export
		{
			get
			{
				return host;
			}
			set
			{
				WillChangeValue("host");
				this.host = value;
				DidChangeValue("host");
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="EmbeddedTerminalSessionsViewController"/> hostEnabled.
		/// </summary>
		/// <value><c>true</c> if hostEnabled; otherwise, <c>false</c>.</value>
		[Export("hostEnabled")]
		bool HostEnabled_Export
		{
			get
			{
				return hostEnabled;
			}
			set
			{
				WillChangeValue("hostEnabled");
				this.hostEnabled = value;
				DidChangeValue("hostEnabled");
			}
		}
		/// <summary>
		/// List of NSArray get/set.
		/// </summary>
		/// <value>The process models_ export.</value>
		[Export("processModels")]
		Client.Scaffolds.TerminalSessionProcessModel[] processModels_Export
		{
			get
			{
				return processModels;
			}
			set
			{
				WillChangeValue("processModels");
				this.processModels = value;
				DidChangeValue("processModels");
			}
		}
		/// <summary>
		/// Gets or sets the selected sessions indexes.
		/// </summary>
		/// <value>The selected sessions indexes.</value>
		[Export("selectedSessionsIndexes")]
		NSIndexSet SelectedSessionsIndexes_Export
		{
			get
			{
				return selectedSessionsIndexes;
			}
			set
			{
				WillChangeValue("selectedSessionsIndexes");
				this.selectedSessionsIndexes = value;
				SetSelectedProcesses();
				DidChangeValue("selectedSessionsIndexes");
			}
		}
		/// <summary>
		/// Gets or sets the selection.
		/// </summary>
		/// <value>The selection.</value>
		[Export("selection")]
		Client.Scaffolds.TerminalSessionModel Selection_Export
		{
			get
			{
				return selection;
			}
			set
			{
				WillChangeValue("selection");
				this.selection = value;
				DidChangeValue("selection");
			}
		}
		/// <summary>
		/// Gets or sets the server.
		/// </summary>
		/// <value>The server.</value>
		[Export("server")]
		ServerSessions Server_Export
		{
			get
			{
				return server;
			}
			set
			{
				WillChangeValue("server");
				this.server = value;
				DidChangeValue("server");
			}
		}
		/// <summary>
		/// List of NSArray get/set.
		/// </summary>
		/// <value>The session models_ export.</value>
		[Export("sessionModels")]
		Client.Scaffolds.TerminalSessionModel[] sessionModels_Export
		{
			get
			{
				return sessionModels;
			}
			set
			{
				WillChangeValue("sessionModels");
				this.sessionModels = value;
				DidChangeValue("sessionModels");
				this.SelectedSessionsIndexes_Export = NSIndexSet.FromArray(new uint[]{});
			}
		}
		#endregion Properties

		#region Methods

		// Public Methods

		/// <summary>
		/// Awakes from nib.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;
			this.abActions.AddActionButton(butLogOffClick, Daldevel.RemoteDesktopManager.Properties.Resources.LogOffTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butLogOff).Bind(AppkitConstants.NSHidden, this, "selection", NSDictionary.FromObjectAndKey(NSValueTransformer.IsNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			this.abActions.AddActionButton(butShutdownClick, Daldevel.RemoteDesktopManager.Properties.Resources.ShutdownTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butShutdown).Bind(AppkitConstants.NSHidden, this, "server", ObjectHelper.NSDictionaryEmpty);
			this.abActions.AddActionButton(butRebootClick, Daldevel.RemoteDesktopManager.Properties.Resources.ResetTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butReboot).Bind(AppkitConstants.NSHidden, this, "selection", NSDictionary.FromObjectAndKey(NSValueTransformer.IsNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			this.abActions.AddActionButton(butSendMessageClick, Daldevel.RemoteDesktopManager.Properties.Resources.SendMessageTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butSendMessage).Bind(AppkitConstants.NSHidden, this, "selection", NSDictionary.FromObjectAndKey(NSValueTransformer.IsNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			
			TableViewExportHelper.AddTableViewExportMenus(this.tvSessionsMenu, this.tvSessions);
			TableViewExportHelper.AddTableViewExportMenus(this.tvProcessesMenu, this.tvProcesses);

			this.tvSessionsMenu.Delegate = new TerminalSessionsMenuDelegate(this);

			this.autoRefreshSessionListTimer.Elapsed += RefreshSessionListTimer;
		}
		/// <summary>
		/// Connect the real instance for the connection.
		/// </summary>
		public override bool Connect()
		{
			this.RefreshTerminalSessions();
			return true;
		}
		/// <summary>
		/// Call this method when you need to call the SetControlStates. It wait 250ms to call SetcontrolStates in order to found a 
		/// lazy responding control
		/// </summary>
		public void DelayedSetControlStates()
		{
			this.autoRefreshSessionListTimer.Stop();
			this.autoRefreshSessionListTimer.Start();
		}
		/// <summary>
		/// Disconnects this instance before disconnecting.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();
			delayedEventsTimer.Enabled = false;
		}
		/// <summary>
		/// Initializes the parameters of the control
		/// </summary>
		/// <param name="connection">The connection associate for the instance of the control.</param>
		/// <param name="serverName">The server name.</param>
		/// <param name="hostUsername">The host username.</param>
		/// <param name="hostDomain">The host domain.</param>
		/// <param name="hostPassword">The host password.</param>
		/// <param name="autoRefresh">if set to <c>true</c> [auto refresh].</param>
		/// <param name="isTerminalConnection">if set to <c>true</c> [is terminal connection].</param>
		public void Initialize(Daldevel.RemoteDesktopManager.Business.Connection connection, string serverName, string hostUsername, string hostDomain, string hostPassword, bool autoRefresh = false, bool isTerminalConnection = false)
		{
			this.Connection = connection;
			this.hostUsername = hostUsername;
			this.hostPassword = hostPassword;
			this.hostDomain = hostDomain;
			this.serverName = serverName;
			this.Host_Export = serverName;
			this.HostEnabled_Export = string.IsNullOrEmpty(serverName);
			this.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.FreEmbeddedTerminalSessionsTitle + serverName;
			
			this.isRDPConnection = isTerminalConnection;
			this.AutoRefresh_Export = this.isRDPConnection ? autoRefresh : Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.AutoRefreshTerminalSessions;

			this.ClearContent();

			this.SetControlStates();
		}
		/// <summary>
		/// Asynchronously refresh sessions.
		/// </summary>
		public void RefreshData()
		{
			this.RefreshTerminalSessions();
		}
		/// <summary>
		/// Refreshes the terminal sessions.
		/// </summary>
		public void RefreshTerminalSessions()
		{
			if (string.IsNullOrEmpty(this.Host_Export))
			{
				this.DoRefreshTerminalSessions(null);
				return;
			}

			Daldevel.RemoteDesktopManager.Managers.ThreadManager.Execute(RefreshTerminalSessionsAsync);
		}
		/// <summary>
		/// All actions that need to be done when a variable can be inhfluence by a change of state in a object.
		/// Add here all changes when it's refreshing datas or value changed in your model.
		/// </summary>
		public override void SetControlStates()
		{
			this.Selection_Export = this.CurrentSessionModel;
		}
		// Protected Methods

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			var v = this.View;
			
			this.delayedEventsTimer.Elapsed += DelayedEventsTimer;
		}
		// Private Methods

		/// <summary>
		/// Clears the content of the terminal sessions table.
		/// </summary>
		private void ClearContent()
		{
			this.sessionModels_Export = new TerminalSessionModel[] {};
			this.processModels_Export = new TerminalSessionProcessModel[] {};
		}

		private Daldevel.RemoteDesktopManager.Business.ConnectionContext GetConnectionContext()
		{
			var context = new Daldevel.RemoteDesktopManager.Business.ConnectionContext
			{
				Host = this.host,
				HostUsername = this.hostUsername,
				HostDomain = this.hostDomain,
				HostPassword = this.hostPassword
			};

			return context;
		}
		/// <summary>
		/// Gets the model of the current selected session.
		/// </summary>
		/// <returns>The selected session.</returns>
		/// <param name="getRightClickItemFirst">If set to <c>true</c> get the right clicked item, else get the always
		/// selected item,</param>
		private TerminalSessionModel GetSelectedSession(bool getRightClickItemFirst = true)
		{
			var sessions = this.acSessions.ArrangedObjects();

			if (sessions == null || sessions.Length == 0)
			{
				return null;
			}

			if (getRightClickItemFirst)
			{
				if (this.tvSessions.ClickedRow > -1)
				{
					if (this.acSessions.SelectedObjects.Length < 2)
					{
						return sessions[this.tvSessions.ClickedRow] as TerminalSessionModel;
					}
				}
			}

			if (this.acSessions.SelectedObjects.Length > 0)
			{
				return this.acSessions.SelectedObjects[0] as TerminalSessionModel;
			}

			return null;
		}

		/// <summary>
		/// Do the action once the terminal sessions has been refreshed
		/// </summary>
		private void DoRefreshTerminalSessions(ServerSessions sessions)
		{
			this.Server_Export = sessions;

			if (this.server == null)
			{
				this.ClearContent();

				if (!this.IsSilent)
				{
					Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRetrieveTerminalSessionsCheckYourCredential);
				}
				
				this.SetControlStates();
				return;
			}

			var selectedSession = this.GetSelectedSession(false);

			var currentSession = selectedSession?.TerminalSession;

			var scrollLocation = this.tvSessionsScrollView.ContentView.DocumentVisibleRect().Location;

			var list = new List<TerminalSessionModel>();

			this.server.terminalsessions?.ForEach(session => list.Add(new TerminalSessionModel(session)));

			this.sessionModels_Export = list.ToArray();

			this.tvSessionsScrollView.ContentView.ScrollToPoint(scrollLocation);
			this.tvSessionsScrollView.ReflectScrolledClipView(this.tvSessionsScrollView.ContentView);

			if (currentSession != null)
			{
				var newSelectedSession = this.sessionModels.FirstOrDefault(i => i.SessionID == currentSession.SessionID);

				this.acSessions.SelectedObjects = newSelectedSession != null ? new NSObject[]{newSelectedSession} : new NSObject[]{};
			}

			this.SetSelectedProcesses();
		}
		/// <summary>
		/// Sets selected processes.
		/// </summary>
		private void SetSelectedProcesses()
		{
			var session = this.CurrentSession;

			if (session?.Processes == null)
			{
				this.processModels_Export = new TerminalSessionProcessModel[]{};
			}
			else
			{
				this.processModels_Export = session.Processes.Select(a => new TerminalSessionProcessModel(a)).ToArray();	
			}

			this.SetControlStates();
		}
		/// <summary>
		/// Refreshes the terminal sessions async.
		/// </summary>
		private void RefreshTerminalSessionsAsync()
		{
			var sessions = new ServerSessions(this.host);
			try
			{
				var list = Daldevel.RemoteDesktopManager.Managers.RemoteCommandManager.Execute<Daldevel.RemoteDesktopManager.Business.TerminalSession[], object>(this.Connection, Daldevel.RemoteDesktopManager.Business.RemoteCommands.TerminalSessionGetList, this.GetConnectionContext(), null);
				if (list != null)
				{
					sessions.terminalsessions.AddRange(list);
					sessions.opened = true;
				}
			}
			catch (Exception ex)
			{
				Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(ex);
				sessions = null;
			}

			Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(() => this.DoRefreshTerminalSessions(sessions), false, false);
		}

		private void SelectSessionUnderMouseRightClick()
		{
			var clickedRow = this.tvSessions.ClickedRow;

			if (clickedRow > -1)
			{
				this.SelectedSessionsIndexes_Export = NSIndexSet.FromIndex(clickedRow);
			}
		}

		#region Action menus

		[Action("butLogOffClick:")]
		void butLogOffClick(NSObject sender)
		{
			butLogOffClick(sender, EventArgs.Empty);
		}

		[Action("butRebootClick:")]
		void butRebootClick(NSObject sender)
		{
			butRebootClick(sender, EventArgs.Empty);
		}

		[Action("butSendMessageClick:")]
		void butSendMessageClick(NSObject sender)
		{
			butSendMessageClick(sender, EventArgs.Empty);
		}

		[Action("butShutdownClick:")]
		void butShutdownClick(NSObject sender)
		{
			butShutdownClick(sender, EventArgs.Empty);
		}

		void butLogOffClick(object sender, EventArgs e)
		{
			var session = this.CurrentSession;

			if (session != null)
			{
				try
				{
					Daldevel.RemoteDesktopManager.Managers.RemoteCommandManager.Execute<bool, Daldevel.RemoteDesktopManager.Business.TerminalSession>(this.Connection, Daldevel.RemoteDesktopManager.Business.RemoteCommands.TerminalSessionLogOff, this.GetConnectionContext(), session);
				}
				catch (Exception ex)
				{
					Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(ex);
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccured, false);
				}
			}
		}

		void butRebootClick(object sender, EventArgs e)
		{
			if (this.server == null)
			{
				return;
			}

			if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToRebootTheServerX, this.server.Name)) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}

			try
			{
				var result = Daldevel.RemoteDesktopManager.Managers.RemoteCommandManager.Execute<bool, object>(this.Connection, Daldevel.RemoteDesktopManager.Business.RemoteCommands.TerminalServerReboot, this.GetConnectionContext(), null);
			}
			catch (Exception ex)
			{
				Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(ex);
				Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccured, false);
			}
		}

		void butSendMessageClick(object sender, EventArgs e)
		{
			var session = this.CurrentSession;

			if (session == null)
			{
				return;
			}

			var child = new SendMessageViewController();
			var result = DialogHelper.RunSheetForController(child);

			if (result != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			try
			{
				var parameters = new Daldevel.RemoteDesktopManager.Business.SendMessageParameters
				{
					Session = session,
					Message = child.Message,
					Title = child.MessageTitle
				};
				var sent = Daldevel.RemoteDesktopManager.Managers.RemoteCommandManager.Execute<bool, Daldevel.RemoteDesktopManager.Business.SendMessageParameters>(this.Connection, Daldevel.RemoteDesktopManager.Business.RemoteCommands.TerminalSessionSendMessage, this.GetConnectionContext(), parameters);
			}
			catch (Exception ex)
			{
				Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(ex);
				Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccured, false);
			}
		}

		void butShutdownClick(object sender, EventArgs e)
		{
			if (this.server == null)
			{
				return;
			}

			if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToShutdownTheServerX, this.server.Name)) == System.Windows.Forms.DialogResult.No)
			{
				return;
			}

			try
			{
				var result = Daldevel.RemoteDesktopManager.Managers.RemoteCommandManager.Execute<bool, object>(this.Connection, Daldevel.RemoteDesktopManager.Business.RemoteCommands.TerminalServerShutdown, this.GetConnectionContext(), null);
			}
			catch (Exception ex)
			{
				Daldevel.RemoteDesktopManager.Managers.LogManager.LogSilentError(ex);
				Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccured, false);
			}
		}

		[Action("butRefreshClick:")]
		void butRefreshClick(Foundation.NSObject sender)
		{
			this.RefreshTerminalSessions();
		}

		[Action("txtHostEnterKeyPressed:")]
		void txtHostEnterKeyPressed(Foundation.NSObject sender)
		{
			this.RefreshTerminalSessions();
		}
		#endregion

		#region Event watchers

		void RefreshSessionListTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			autoRefreshSessionListTimer.Stop();
			Kernel.UIService.Invoke(() => this.SetControlStates());
		}

		void DelayedEventsTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.Host_Export))
			{
				return;
			}

			RefreshTerminalSessions();
		}
		#endregion
		#endregion Methods

		private class TerminalSessionsMenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedTerminalSessionsViewController embeddedTerminalSessionsViewController;

			public TerminalSessionsMenuDelegate(EmbeddedTerminalSessionsViewController embeddedTerminalSessionsViewController)
			{
				this.embeddedTerminalSessionsViewController = embeddedTerminalSessionsViewController;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				this.embeddedTerminalSessionsViewController.DelayedSetControlStates();
			}
			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}
			public override void MenuWillOpen(NSMenu menu)
			{
				if (this.embeddedTerminalSessionsViewController.AutoRefresh_Export)
				{
					this.embeddedTerminalSessionsViewController.SelectSessionUnderMouseRightClick();
				}

				this.embeddedTerminalSessionsViewController.SetControlStates();
			}
		}

		private class ServerSessions : NSObject
		{
			public readonly string Name;
			private bool isOpened;
			public readonly List<Daldevel.RemoteDesktopManager.Business.TerminalSession> terminalsessions = new List<Daldevel.RemoteDesktopManager.Business.TerminalSession>();

			public ServerSessions(string name)
			{
				this.Name = name;
			}

			[Export("opened")]
			public bool opened
			{
				get
				{
					return isOpened;
				}
				set
				{
					WillChangeValue("opened");
					this.isOpened = value;
					DidChangeValue("opened");
				}
			}
		}
	}
}
