/*
 * An AppKit editor panel for RDP connections. The context constructor builds seven tab
 * subcontrollers that share one connection type descriptor. LoadView puts their views in an
 * NSTabView sized to the largest of them. ValidateConnection runs every tab's checks plus
 * panel-level rules. SaveConnection then copies the edited descriptor's settings onto the target
 * connection, where tab switches decide which groups are copied or cleared. LoadConnection seeds
 * defaults for new connections, and PropagateEditMode pushes the current edit mode down to every
 * tab controller.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace SessionLogs
{
	[Panel(typeof (LayoutConstants))]
	public sealed class RdpConnectionPanel : ConnectionEditorController
	{
		// subcontrollers
		private readonly ConnectionTabViewController connectionTab;
		/// <summary>
		/// General, programs and connection tabs are kept in fields because SaveConnection reads
		/// their LoginEnabled, AlternateShellEnabled and GatewayEnabled switches to choose which
		/// settings to copy.
		/// </summary>
		private readonly RemoteDesktopConnectionGeneralTabViewController generalTab;
		private readonly RemoteDesktopConnectionProgramsTabViewController programsTab;
		
    	// private fields
    	#region Vars
		
    	private readonly TabEntry<ConnectionEditorController> [] tabs;

		/// <summary>
		/// Created in LoadView and sized to the largest preferred size among the tab views.
		/// </summary>
		private AppKit.NSTabView tabView;

    	#endregion
    	#region Constructors
		
		/// <summary>
		/// This and the coder constructor only pass through to the base; the tab array and
		/// subcontrollers are built by the EditorContext constructor.
		/// </summary>
		public RdpConnectionPanel (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Exported as initWithCoder: so the Objective-C runtime can create the panel when
		/// unarchiving it.
		/// </summary>
		[ExportAttribute("initWithCoder:")]
		public RdpConnectionPanel (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Passes an empty nib name, and LoadView builds the view hierarchy in code; every
		/// subcontroller receives the same ConnectionTypeDescriptor, so they all edit one shared
		/// set of values.
		/// </summary>
		public RdpConnectionPanel (EditorContext context) : base (context, String.Empty, NSBundle.MainBundle)
		{
			// subcontrollers
			this.generalTab = new RemoteDesktopConnectionGeneralTabViewController (ConnectionTypeDescriptor);
			this.connectionTab = new ConnectionTabViewController (ConnectionTypeDescriptor);
			this.programsTab = new RemoteDesktopConnectionProgramsTabViewController (ConnectionTypeDescriptor);
			
			// Array order is the order in which LoadView adds the tabs.
			tabs = new TabEntry<ConnectionEditorController>[] {
				
					new TabEntry<ConnectionEditorController>(Captions.gbGeneral, generalTab),
					new TabEntry<ConnectionEditorController>(Captions.gbDisplay, new DisplayTabController(ConnectionTypeDescriptor)),
					new TabEntry<ConnectionEditorController>(Captions.gbRDPResources, new RemoteDesktopConnectionResourcesTabViewController(ConnectionTypeDescriptor)),
					new TabEntry<ConnectionEditorController> (Captions.gbPrograms, programsTab),
					new TabEntry<ConnectionEditorController>(Captions.gbExperience, new RemoteDesktopConnectionExperienceTabViewController(ConnectionTypeDescriptor)),
					new TabEntry<ConnectionEditorController> (Captions.gbConnection, connectionTab),
					new TabEntry<ConnectionEditorController>(Captions.gbAdvanced, new AdvancedTabViewController(ConnectionTypeDescriptor))
			};
		}
		
		#endregion
		
		// PROPERTIES
		
		private ConnectionType CurrentConnectionType {
			get {
				// Depends on Connection, so it is only meaningful after LoadConnection has run.
				return Connection.Descriptor.ConnectionType;	
			}	
		}
		
		// METHODS
		/// <inheritdoc />
		public override void LoadConnection (Connection connection)
		{
			// The base call runs first so Connection is set before the defaults below are written
			// to it.
			base.LoadConnection (connection);
			if (IsNew) {
				// For a new connection, LastVersion becomes the first session whose Port is 0, or
				// the default value when no session matches.
				Connection.RDP.LastVersion = ArrayConverter.ToArray<CandidateSession>(Connection.RDP.Sessions).FirstOrDefault(session => session.Port == 0);
       			// set default values.
       			Connection.RDP.DcName = string.Empty;
				Connection.RDP._KeyStrokeDelay = string.Empty;
				// The keyboard hook mode is reset through its raw value to 0.
				Connection.RDP.RDPKeyboardHookModeRawValue = 0;
			}
		}
		
		/// <inheritdoc />
		public override void LoadView()
		{
			// A fresh GatewayViewBase replaces the root view; the tab view starts at its frame and
			// resizes with it in both directions.
			base.TypedView = new GatewayViewBase ();
			tabView = new NSTabView();
			tabView.Frame = TypedView.Frame;
			tabView.AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable;
			// Track the largest preferred width and height independently; tab views of 400x300 and
			// 350x420 give 400x420.
			nfloat maxHeight = 0;
			nfloat maxWidth = 0;
			tabs.ForEach(tab => {
				NSTabViewItem item = new NSTabViewItem();
				item.Label = tab.Label;
				if (tab.ViewController != null) {
					// Each subcontroller is bound to this panel, using the same localized string
					// as both binding name and key path.
					tab.ViewController.Bind(ResourceStrings.GetLocalizedString(3404), this, ResourceStrings.GetLocalizedString(3404), BindingOptions.ValueBinding);
					// The cast assumes every tab controller is a DialogOwnerWindow; a tab with a
					// null controller is still added, but with no view and no effect on the size.
					GatewayViewBase view = ((DialogOwnerWindow)tab.ViewController).TypedView;
					item.View = view;
					if (view.PreferredSize.Height > maxHeight) {
						maxHeight = view.PreferredSize.Height;
					}
					if (view.PreferredSize.Width > maxWidth) {
						maxWidth = view.PreferredSize.Width;
					}
				}
				tabView.Add(item);
			});
			// The same size is applied to the tab view, the root view's preferred size and the
			// root view's frame, so the panel fits its largest tab.
			CGSize sz = new CGSize(maxWidth, maxHeight);
			tabView.SetFrameSize (sz);
			TypedView.PreferredSize = sz;

			TypedView.SetFrameSize (sz);
			TypedView.AddSubview (tabView);	
		}
		
		/// <inheritdoc />
		public override bool ValidateConnection ()
		{
			// Connection types other than RDPConfigured skip every check; they only clear the host
			// name and pass.
			if (CurrentConnectionType != ConnectionType.RDPConfigured) {
				
				Connection.HostName = String.Empty;
				return true;
				
			}
			
			bool isValid = base.ValidateConnection ();
			// &= does not short-circuit, so every tab's Validate runs even after an earlier one
			// fails, and any failure leaves isValid false.
			tabs.ForEach(tab => isValid &= ((DialogOwnerWindow)tab.ViewController).Validate ());
			if (!isValid) {
				// some sub-controller is not valid, exit
				return false;
			}

			// The host URL check applies only while the edit mode is Undefined.
			if(ConnectionEditMode == ConnectionEditMode.Undefined) {
				if (String.IsNullOrEmpty(Connection.HostUrl)) {
					AppSettings.MessageDialogs.ShowMessage (MessageKey.TheRemoteDesktopHostUrlIsRequired, false);
					return false;
				}
			}
			
			if(ConnectionEditMode == ConnectionEditMode.Undefined) {
				// When the endpoint port is 20, both custom dimensions must be nonzero; width 1024
				// with height 0 shows the resolution message and fails.
				if (Connection.Endpoint.Port == 20)
				{
					if (Connection.RDP.CustomWidth == 0 || Connection.RDP.CustomHeight == 0)
					{
						AppSettings.MessageDialogs.ShowMessage (MessageKey.RemoteDesktopResolutionIsNotValid, false);
						return false;
					}
				}
			}
			
			// Every failing path has already returned, so this is true.
			return isValid;
		}
		
		/// <inheritdoc />
		public override bool SaveConnection (Connection connection, ConnectionType connectionType, string caption)
		{
			
			// The base save must succeed before any RDP settings are copied.
			if (!base.SaveConnection (connection, connectionType, caption)) {
				return false;
			}
			
			// Non-configured types clear the URL and skip all RDP-specific copying.
			if (connectionType != ConnectionType.RDPConfigured) {
				connection.Url = String.Empty;
				return true;
			}
			
			if(!IsNew) {
				// For an existing connection the port is parsed from the trimmed ConnectionUrl,
				// with -1 meaning none found; a positive parsed port is kept, otherwise the
				// panel's Connection.Port is used.
				var p = HostParser.GetPort (Connection.ConnectionUrl.Trim (), -1);
				
            	if (p > 0)
            	{
					 connection.Url = URL (HostParser.GetHost (Connection.ConnectionUrl.Trim ()), p);
            	}
            	else
            	{
					 connection.Url = URL (HostParser.GetHost (Connection.ConnectionUrl.Trim ()), Connection.Port);
            	}
            } else if(Connection.Port > 0) {
				     // For a new connection the URL is only rebuilt when Connection.Port is
				     // positive, and the host then comes from the target's own Url.
				     connection.Url = URL (HostParser.GetHost (connection.Url), Connection.Port);
            	
            }
			
          	// Credentials are copied only when login is enabled; otherwise the target keeps the
          	// values it already had.
          	if (generalTab.LoginEnabled) {
				connection.RDP.UserName = Connection.Descriptor.RDP.UserName;
				connection.RDP.Domain = Connection.Descriptor.RDP.Domain;
				connection.RDP.Password = Connection.Descriptor.RDP.Password;
			}

			// From here on, values come from the edited Connection.Descriptor and go to the
			// connection parameter, which may be a different object.
			connection.Console = Connection.Descriptor.Console;
			connection.PromptCredentials = Connection.Descriptor.PromptCredentials;
			
			// The RDP type is copied only for existing connections. Azure keeps role and instance
			// ID and clears the Hyper-V ID; Hyper-V keeps its instance ID and clears the role
			// name; Normal clears both; other types change nothing.
			if (!IsNew)
			{
				connection.RDP.RDPType = Connection.Descriptor.RDP.RDPType;

				switch (connection.RDP.RDPType)
				{
					case RDPType.Azure:
					{
						connection.RDP.HyperVInstanceID = string.Empty;
						connection.RDP.AzureRoleName = Connection.Descriptor.RDP.AzureRoleName;
						connection.RDP.AzureInstanceID = Connection.Descriptor.RDP.AzureInstanceID;
						break;
					}
					case RDPType.HyperV:
					{
						connection.RDP.AzureRoleName = string.Empty;
						connection.RDP.HyperVInstanceID = Connection.Descriptor.RDP.HyperVInstanceID;
						break;
					}
					case RDPType.Normal:
					{
						connection.RDP.HyperVInstanceID = string.Empty;
						connection.RDP.AzureRoleName = string.Empty;
						break;
					}
				}
			}

			connection.RDP.EngineMac = Connection.Descriptor.RDP.EngineMac;

			connection.ScreenSize = Connection.Descriptor.ScreenSize;
			connection.RDP.Centered = Connection.Descriptor.RDP.Centered;
			connection.RDP.CustomWidth = Connection.Descriptor.RDP.CustomWidth;
			connection.RDP.CustomHeight = Connection.Descriptor.RDP.CustomHeight;
			
			connection.RDP.ScreenSizingMode = Connection.Descriptor.RDP.ScreenSizingMode;
			connection.Span = Connection.Descriptor.Span;
			connection.RDP.MultiMonitors = Connection.Descriptor.RDP.MultiMonitors;
			connection.RDP.UseWinposstr = Connection.Descriptor.RDP.UseWinposstr;
			connection.RDP.AccomodateWindowChromeMac = Connection.Descriptor.RDP.AccomodateWindowChromeMac;
			connection.RDP.Winposstr = Connection.Descriptor.RDP.Winposstr;
			
			connection.ScreenColor = Connection.Descriptor.ScreenColor;
			connection.SoundHook = Connection.Descriptor.SoundHook;
			connection.RDP.AudioCaptureRedirectionMode = Connection.Descriptor.RDP.AudioCaptureRedirectionMode;
			
			connection.RDP.KeyboardLayoutStr = Connection.Descriptor.RDP.KeyboardLayoutStr;
			connection.RDP.WindowsKeyPassthroughMac = Connection.Descriptor.RDP.WindowsKeyPassthroughMac;
			connection.RDP.WindowsKeyCutPasteMac = Connection.Descriptor.RDP.WindowsKeyCutPasteMac;
			
			// Redirections
			connection.UsesPrinters = Connection.Descriptor.UsesPrinters;
			connection.UsesSerialPorts = Connection.Descriptor.UsesSerialPorts;
			connection.UsesHardDrives = Connection.Descriptor.UsesHardDrives;
			connection.RDP.RedirectRootMac = Connection.Descriptor.RDP.RedirectRootMac;
			connection.RDP.RedirectHomeMac = Connection.Descriptor.RDP.RedirectHomeMac;
			connection.RDP.RedirectDrivesMac = Connection.Descriptor.RDP.RedirectDrivesMac;
	
			// With drive redirection on, RefreshDrivesMac runs on the panel's connection before
			// the descriptor's drive list is copied; with it off, the list is set to null.
			if(Connection.Descriptor.RDP.RedirectDrivesMac)
			{
				var b = Connection.RDP.RefreshDrivesMac();
				connection.RDP.RedirectedDrivesMac = Connection.Descriptor.RDP.RedirectedDrivesMac;
			}
			else
			{
				connection.RDP.RedirectedDrivesMac = null;
			}
				
			connection.UsesClipboard = Connection.Descriptor.UsesClipboard;
			connection.UsesSmartDevices = Connection.Descriptor.UsesSmartDevices;
			
			// Programs
			if (programsTab.AlternateShellEnabled) {
				// With the alternate shell disabled, both fields are emptied so earlier values are
				// not saved.
				connection.ShellWorkingDirectory = Connection.Descriptor.ShellWorkingDirectory;
				connection.AlternateShell = Connection.Descriptor.AlternateShell;
			} else {
				connection.ShellWorkingDirectory = string.Empty;
				connection.AlternateShell = string.Empty;
			}
			
			connection.RDP.RemoteApp = Connection.Descriptor.RDP.RemoteApp;
			connection.RDP.RemoteApplicationProgram = Connection.Descriptor.RDP.RemoteApplicationProgram;
			connection.RDP.RemoteApplicationCmdLine = Connection.Descriptor.RDP.RemoteApplicationCmdLine;
			
			// Experience
			connection.RDP.Compression = Connection.Descriptor.RDP.Compression;
			connection.AutoReconnection = Connection.Descriptor.AutoReconnection;
			
			connection.RDP.ConnectionType = Connection.Descriptor.RDP.ConnectionType;
			
			connection.DisableWallpaper = Connection.Descriptor.DisableWallpaper;
			connection.FontSmoothing = Connection.Descriptor.FontSmoothing;
			connection.DesktopComposition = Connection.Descriptor.DesktopComposition;
			connection.DisableBitmapCache = Connection.Descriptor.DisableBitmapCache;
			connection.DisableFullWindowDrag = Connection.Descriptor.DisableFullWindowDrag;
			connection.DisableMenuAnims = Connection.Descriptor.DisableMenuAnims;
			connection.DisableThemes = Connection.Descriptor.DisableThemes;

			// Connection
			connection.RDP.CompressionLevel = Connection.Descriptor.RDP.CompressionLevel;
			connection.AuthentificationLevel = Connection.Descriptor.AuthentificationLevel;
			connection.RDP.NetworkLevelAuthentication = Connection.Descriptor.RDP.NetworkLevelAuthentication;
			connection.RDP.TlsSecurity = Connection.Descriptor.RDP.TlsSecurity;

			// Gateway settings are copied only when the gateway is enabled, and gateway
			// credentials only when the panel's connection reports HasGatewayCredentials;
			// otherwise the target keeps its previous values.
			if (connectionTab.GatewayEnabled) {
				// Gateway
				connection.RDP.GatewayHostname = Connection.Descriptor.RDP.GatewayHostname;

				connection.RDP.PromptCredentialOnce = Connection.Descriptor.RDP.PromptCredentialOnce;
				connection.RDP.PingForGateway = Connection.Descriptor.RDP.PingForGateway;
				connection.RDP.GatewayCredentialsSource = Connection.Descriptor.RDP.GatewayCredentialsSource;
				connection.RDP.GatewayProfileUsageMethod = Connection.Descriptor.RDP.GatewayProfileUsageMethod;
				connection.RDP.GatewayUsageMethod = Connection.Descriptor.RDP.GatewayUsageMethod;

				if (Connection.RDP.HasGatewayCredentials) {
					connection.RDP.GatewayUserName = Connection.Descriptor.RDP.GatewayUserName;
					connection.RDP.GatewayDomain = Connection.Descriptor.RDP.GatewayDomain;
					connection.RDP.GatewayPassword = Connection.Descriptor.RDP.GatewayPassword;
					connection.RDP.GatewayCredentialConnectionID = Connection.Descriptor.RDP.GatewayCredentialConnectionID;
					connection.RDP.FreeRDPGatewayTransport = Connection.Descriptor.RDP.FreeRDPGatewayTransport;
				}
			}

			// Copied whether or not the gateway is enabled.
			connection.RDP.LoadBalanceInfo = Connection.Descriptor.RDP.LoadBalanceInfo;

			// Advanced
			connection.ApplicationIntegrationMode = Connection.Descriptor.ApplicationIntegrationMode;
			connection.RDP.RDPLogOffWhenDisconnecting = Connection.Descriptor.RDP.RDPLogOffWhenDisconnecting;
			connection.RDP.RestrictedAdminMode = Connection.Descriptor.RDP.RestrictedAdminMode;
			connection.RDP.RenderingEngineMac = Connection.Descriptor.RDP.RenderingEngineMac;
			connection.RDP.FreeRDPCodecLevel = Connection.Descriptor.RDP.FreeRDPCodecLevel;

			return true;
		}
		
		/// <inheritdoc />
		protected override void PropagateEditMode()
		{
			// After the base update, every tab controller receives the same edit mode, which the
			// tab validation and ValidateConnection's mode checks depend on.
			base.PropagateEditMode();
			
			foreach(var i in tabs)
			{
				i.ViewController.ConnectionEditMode = ConnectionEditMode;	
			}

		}
		
		/// <summary>
		/// Returns the host unchanged for a port below 1 or equal to the default RDP port, else
		/// "host:port"; ("srv", -1) and ("srv", 0) both give "srv".
		/// </summary>
		private string URL (string Url, int Port)
		{

			if (Port < 1 || Port == LayoutConstants.IDefaultRdpPort) {
				return Url;
			}
			
			return Url + ":" + Port.ToString ();
		}
	}
}
