/*
 * Hosts an RDP client control inside a macOS view, copying a Connection's settings onto the
 * control's settings interfaces, connecting, and reacting to disconnects and view resizes. Setup
 * must run before Connect. It settles the screen sizing mode and the remote desktop size, fills in
 * credentials, then calls one setter per settings interface, with Hyper-V last. Connect hooks the
 * control's events and starts the session, and CloseClient disconnects or logs off and then waits
 * for the control to drop the connection. When smart resolution is on, frame changes restart a 500
 * ms timer whose tick reconnects on the UI thread, and the Reconnecting flag mutes disconnect
 * handling while that runs.
 */
using System;
using AppKit;
using Core;
using static Core.axMSTSCLib;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedRDPViewController : BaseEmbeddedViewController
	{
		/** Fields **/

		private readonly Timer _ResizeTimer;

		/// <summary>
		/// Resets ReconnectAttemptCount every 60 seconds. It is started in the constructor and
		/// stopped only in Terminate.
		/// </summary>
		private readonly Timer _ReconnectAttemptTimer;

		/// <summary>
		/// Set once a disconnect has made OnDisconnected switch on CredSSP and retry. This keeps
		/// that retry to a single attempt for the life of the controller.
		/// </summary>
		private bool _ManualNLAActivation;

		/// <summary>
		/// Holds the sizing mode that Setup settled on, after a UseGlobalSetting value has been
		/// replaced by the global option. DockSize, DockSizeWorkingArea and the screen size
		/// branches in Setup read it.
		/// </summary>
		private RDPScreenSizingMode RDPScreenSizingMode;

		/// <summary>
		/// Makes the unhooking in Terminate run once. Later calls go straight to base.Terminate.
		/// </summary>
		private bool _IsTerminated;

		/** Properties **/
		
		public override bool Connected
		{
			// Any exception from the control while reading its state is logged at debug level and
			// reported as not connected, so callers never see it.
			get
			{
				try
				{
					return (Client != null && Client.Connected == 1);
				}
				catch (Exception e)
				{
					LogManager.LogDebug(e);
				}

				return false;
			}
		}

		/// <summary>
		/// Always true for this controller.
		/// </summary>
		public override bool IsRDP => true;

		/// <summary>
		/// True only when Setup chose ForcedSmartSize for a connection with the Default screen
		/// size. It gates every resize-driven reconnect.
		/// </summary>
		public bool SmartResolution { get; private set; }

		/// <summary>
		/// True only when Setup settled on SmartSizing mode.
		/// </summary>
		public bool SmartSizing { get; private set; }

		/// <summary>
		/// The base returns null, so Connect and Setup return false unless a subclass supplies the
		/// control.
		/// </summary>
		protected virtual IRDPClient Client => null;

		/// <summary>
		/// Set by Setup for the Default screen size. Reconnect then copies the control's current
		/// size into the desktop size, so a new session matches the view.
		/// </summary>
		protected bool ContainerSize { get; set; }

		/// <summary>
		/// Supplied by subclasses. OnDisconnected enables it when tabs should close automatically.
		/// </summary>
		protected virtual Timer LateCloseTimer => null;

		/// <summary>
		/// Starts from the connection's AutoReconnectionAttempts. It falls back to 5 when the
		/// result, its connection, the RDP settings or the value itself is null, and the reconnect
		/// timer refills it the same way.
		/// </summary>
		protected int ReconnectAttemptCount { get; set; }

		protected bool Reconnecting { get; set; }

		/** Constructs **/
		
		public EmbeddedRDPViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, null)
		{
			// Example: a result with no Connection gives 5. A connection whose RDP settings set 3
			// gives 3.
			ReconnectAttemptCount = (embeddedConnectionResult == null || embeddedConnectionResult.Connection == null)
				? 5
				: embeddedConnectionResult.Connection.RDP?.AutoReconnectionAttempts ?? 5;

			// Created but not started here. ResizeView restarts it on each qualifying frame
			// change, and the Elapsed handler stops it, so only the last change in any 500 ms
			// burst leads to a reconnect.
			_ResizeTimer = new Timer(500);
			_ResizeTimer.Elapsed += ResizeTimer_Elapsed;

			// Started at once so the attempt count is refilled every minute, whether or not a
			// connection has been made yet.
			_ReconnectAttemptTimer = new Timer(60000);
			_ReconnectAttemptTimer.Elapsed += ReconnectAttemptTimer_Elapsed;
			_ReconnectAttemptTimer.Start();
		}

		/** Methods **/
		
		public override bool Connect()
		{
			// Without a control there is nothing to connect, so the caller gets false.
			if (Client == null)
			{
				return false;
			}

			// Hooked before Client.Connect so that warnings, fatal errors and disconnects raised
			// during connecting reach the handlers.
			SetEvents();

			try
			{
				// An ArgumentException from the control closes the view, is logged and shown as
				// 'unable to connect', and returns false. Any other exception propagates to the
				// caller. Reconnect catches those.
				Client.Connect();
			}
			catch (ArgumentException ex)
			{
				Close();
				LogManager.LogDebug(ex);
				bool userAck = UIService.ShowMessageBox(MsgResources.UnableToConnectToTheHost, null, null);

				return false;
			}

			// Gives the control keyboard focus after the connection starts.
			bool focused = Client.Focus();

			KeepAlive();
            return true;
		}

		public override void Disconnecting()
		{
			// Nothing to tear down when no control exists.
			if (Client == null)
			{
				return;
			}

			CloseClient();
		}

		public override void LoadView()
		{
			// Starts key-value observing of the view's frame. Terminate removes this observer with
			// the same key path and context, and the two calls must stay paired.
			View.AddObserver(this, (NSString) "frame", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}
		
		public override void ObserveValue (NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			// Handles only frame changes of this controller's own view. Everything else goes to
			// the base implementation.
			if (keyPath == (NSString)"frame") {
				if (observed == View)
				{
					// Frame changes during a live resize are skipped. DidEndLiveResize triggers
					// one resize when the drag ends.
					if (!View.InLiveResize)
					{
						if (SmartResolution)
						{
							ResizeView();
						}
					}
					return;
				}
			}
			base.ObserveValue (keyPath, observed, change, context);
		}
		
		public override void Reconnect()
		{
			try
			{
				// The base reconnect runs first, then the control is closed and reconnected with
				// the Reconnecting flag set.
				base.Reconnect();

				// While this flag is set, RdpClient_OnDisconnected returns early. The disconnect
				// caused by CloseClient, and any raised while Connect runs, then shows no error
				// and does not close the tab.
				Reconnecting = true;

				try
				{
					CloseClient();

					// For the Default screen size, the new session takes the control's current
					// pixel size. Example: a view resized to 1280x720 reconnects with DesktopWidth
					// 1280 and DesktopHeight 720.
					if (ContainerSize)
					{
						Client.DesktopWidth = (int)Client.Size.Width;
						Client.DesktopHeight = (int)Client.Size.Height;
					}

					Connect();
				}
				finally
				{
					// Cleared in finally so that an exception from CloseClient or Connect cannot
					// leave disconnect handling muted.
					Reconnecting = false;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from base.Reconnect, is logged, shown as 'unable to
				// reconnect', and closes the view.
				LogManager.LogError(ex);

				bool ackRange = UIService.ShowMessageBox(MsgResources.UnableToReconnect, null, null);
				Close();
			}
		}

		public override bool Release()
		{
			// Terminate runs only when the base agrees to release, and false is passed through
			// unchanged.
			if (!base.Release())
			{
				return false;
			}
			
			Terminate();
			return true;
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// Setup cannot proceed without a control and RDP settings. The view is closed and
			// false returned.
			if (Client == null || connection == null || connection.RDP == null)
			{
				Close();
				return false;
			}
			
			// Paired with the removal in Terminate. Live-resize ends re-check the size when smart
			// resolution is on.
			View.DidEndLiveResize += EmbeddedRDPViewController_DidEndLiveResize;
			
			// Each settings interface of the control is read once here and passed to its own
			// setter below. Every setter returns early when its interface is null.
			IMsTscAdvancedSettings msTscAdvancedSettings = Client.AdvancedSettings;
			IMsRdpClientAdvancedSettings msRdpClientAdvancedSettings = Client.AdvancedSettings2;
			IMsRdpClientAdvancedSettings2 msRdpClientAdvancedSettings2 = Client.AdvancedSettings3;
			IMsRdpClientAdvancedSettings4 msRdpClientAdvancedSettings4 = Client.AdvancedSettings5;
			IMsRdpClientAdvancedSettings5 msRdpClientAdvancedSettings5 = Client.AdvancedSettings6;
			IMsRdpClientAdvancedSettings6 msRdpClientAdvancedSettings6 = Client.AdvancedSettings7;
			IMsRdpClientAdvancedSettings7 msRdpClientAdvancedSettings7 = Client.AdvancedSettings8;
			IMsRdpClientAdvancedSettings8 msRdpClientAdvancedSettings8 = Client.AdvancedSettings9;
			IMsTscSecuredSettings msTscSecuredSettings = Client.SecuredSettings;
			IMsRdpClientSecuredSettings msRdpClientSecuredSettings = Client.SecuredSettings2;
			IMsRdpClientTransportSettings2 msRdpClientTransportSettings2 = Client.TransportSettings2;

			// Takes the port from the Url, or -1 when it has none. The setters apply it only when
			// it is positive, and SetRdpHyperV uses -1 to choose its own default.
			int port = BusinessHelper.ExtractPort(connection.Url, -1);

			// general params
			Client.FullScreen = connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen;
			// Converted from the connection's color setting by RDPService.
			Client.ColorDepth = RDPService.GetColorIntValue(connection.ScreenColor);
			Client.FullScreenTitle = connection.Name;
			Client.DesktopScaleFactor = connection.RDP.DesktopScalingLevel;
			Client.DeviceScaleFactor = connection.RDP.DeviceScalingLevel;

			// The connection's own mode is kept unless one of the branches below replaces it.
			// Example: UseGlobalSetting with a global SmartSizing option becomes SmartSizing. If
			// the global option matches none of the three branches, the value stays
			// UseGlobalSetting and both smart flags keep their current values.
			RDPScreenSizingMode = connection.RDP.ScreenSizingMode;

			// If the connection is not using the global setting, set ScreenSizingMode for the control
			if(connection.RDP.ScreenSizingMode == RDPScreenSizingMode.ForcedSmartSize || 
				(connection.RDP.ScreenSizingMode == RDPScreenSizingMode.UseGlobalSetting && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.ForcedSmartSize))
            {
				// Smart resolution, which means reconnecting at the view's size after resizes,
				// applies only when the connection leaves the screen size at Default.
				RDPScreenSizingMode = RDPScreenSizingMode.ForcedSmartSize;
				SmartResolution = connection.ScreenSize == ScreenSize.Default;
				SmartSizing = false;
			}
			else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartSizing || 
			         (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.UseGlobalSetting && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing))
			{
				RDPScreenSizingMode = RDPScreenSizingMode.SmartSizing;
				SmartResolution = false;
				SmartSizing = true;
			}
			else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.FixedSizeZoom ||
					(connection.RDP.ScreenSizingMode == RDPScreenSizingMode.UseGlobalSetting && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.FixedSizeZoom))
			{
				RDPScreenSizingMode = RDPScreenSizingMode.FixedSizeZoom;
				SmartResolution = false;
				SmartSizing = false;
            }
            
			if (!string.IsNullOrEmpty(connection.RDP.UserName))
			{
				// User name and domain go through variable expansion before reaching the control.
				// An empty user name is set explicitly to empty, while an empty domain leaves the
				// control's domain untouched.
				Client.UserName = BusinessHelper.ExpandVariables(connection.RDP.UserName);
			}
			else
			{
				Client.UserName = string.Empty;
			}

			if (!string.IsNullOrEmpty(connection.RDP.Domain))
			{
				Client.Domain = BusinessHelper.ExpandVariables(connection.RDP.Domain);
			}

			// The port is stripped so that only the host is resolved and given to the control. The
			// port travels separately through RDPPort.
			string serverName = BusinessHelper.TrimPort(connection.Url);

			// Pre-Resolve hostname only when creating a connectiong to avoid
			// uneeded resolution when using a Data Source that does not 
			// synchronize the Url field.
			if (connection.RDP.PreResolveHostname == DefaultBoolean.True ||
			    (connection.RDP.PreResolveHostname == DefaultBoolean.Default && OptionManager.Options.PreResolveHostname))
			{
				// Resolution is attempted only for host names, not for literal IP addresses. If
				// resolving fails and returns null, the name is kept as it was.
				if (!PingManager.IsValidIP(serverName))
				{
					var ip = PingManager.ResolveHostIP(serverName, true);
					if (ip != null)
					{
						serverName = ip.ToString();
					}
				}
			}

			// This formatted host is both the control's Server and the key used to look up stored
			// credentials.
			string server = BusinessHelper.FormatIPv6(serverName);
			try
			{
				// The control may reject the host name. Any exception is shown and logged as an
				// invalid host name, the view closes, and Setup fails.
				Client.Server = server;
			}
			catch
			{
				UIService.ShowMessageBoxAndLog(String.Format(MsgResources.InvalidHostNameX, server));
				Close();
				return false;
			}

			// Must run before SetRdpClientAdvancedSettings, which reads connection.RDP.Password. A
			// password typed at the login prompt is then the one sent to the control.
			bool haveCredential = PrepareCredentials(connection, server);

			// Picks the remote desktop size. Full screen uses the whole main destination screen,
			// custom size uses the connection's width and height, the two dock modes use the
			// screen bounds or the working area, and any other non-default size uses the
			// connection's RDP width and height. Every explicit size also sets SmartSizing in
			// SmartSizing mode.
			if (connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen)
			{
				IScreen screen = ScreenHelperService.GetMainDestinationScreen();
				if (screen != null)
				{
					Client.DesktopWidth = (int)screen.Bounds.Width;
					Client.DesktopHeight = (int)screen.Bounds.Height;
				}
                if (RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing)
                {
                    msRdpClientAdvancedSettings.SmartSizing = true;
                }
			}
			else if (connection.ScreenSize == ScreenSize.CustomSize)
			{
				Client.DesktopWidth = connection.RDP.CustomWidth;
				Client.DesktopHeight = connection.RDP.CustomHeight;
                if (RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing)
                {
                    msRdpClientAdvancedSettings.SmartSizing = true;
                }
            }
			else if (connection.ScreenSize == ScreenSize.DockResolution)
			{				
				DockSize(connection, msRdpClientAdvancedSettings);
			}
			else if (connection.ScreenSize == ScreenSize.DockWorkingArea)
			{				
				DockSizeWorkingArea(connection, msRdpClientAdvancedSettings);
			}
			else if (connection.ScreenSize != ScreenSize.Default)
			{
				Client.DesktopWidth = connection.RdpScreenWidth;
				Client.DesktopHeight = connection.RdpScreenHeight;
                if (RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing)
                {
                    msRdpClientAdvancedSettings.SmartSizing = true;
                }
            }
			else if (msRdpClientAdvancedSettings != null)
			{
				// Reached only for ScreenSize.Default, so the size is taken from the container
				// through ContainerSize rather than from a screen.
				if (connection.ScreenSize != ScreenSize.Default &&
				    RDPScreenSizingMode != RDPScreenSizingMode.ForcedSmartSize &&
				    RDPScreenSizingMode != RDPScreenSizingMode.SmartSizing &&
				    RDPScreenSizingMode != RDPScreenSizingMode.FixedSizeZoom)
				{
					IScreen screen = ScreenHelperService.GetMainDestinationScreen();
					if (screen != null)
					{
						Client.DesktopWidth = (int)screen.WorkingArea.Width;
						Client.DesktopHeight = (int)screen.WorkingArea.Height;
					}
				}
				else
				{
					ContainerSize = true;
				}
                
                if (RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing)
                {
                    msRdpClientAdvancedSettings.SmartSizing = true;
                }
            }

			// Set all RDP params.

			SetTscAdvancedSettings(connection, msTscAdvancedSettings);
			// The setters run in a fixed order. Later ones can overwrite control properties set
			// earlier, such as the console connection flag set here and again by the Settings5 and
			// Settings6 setters.
			SetRdpClientAdvancedSettings(connection, openConnectionMode, server, msRdpClientAdvancedSettings, port);
			SetRdpClientAdvancedSettings2(connection, openConnectionMode, msRdpClientAdvancedSettings2);
			SetRdpClientAdvancedSettings4(connection, msRdpClientAdvancedSettings4);
			SetRdpClientAdvancedSettings5(connection, openConnectionMode, msRdpClientAdvancedSettings5);
			SetRdpClientAdvancedSettings6(connection, openConnectionMode, msRdpClientAdvancedSettings6);
			SetRdpClientAdvancedSettings7(connection, msRdpClientAdvancedSettings7);
			SetRdpClientAdvancedSettings8(connection, msRdpClientAdvancedSettings8);
			SetTscSecureSettings(connection, msTscSecuredSettings);
			SetRdpClientSecuredSettings(connection, msRdpClientSecuredSettings);
			SetRdpClientTransportSettings2(connection, msRdpClientTransportSettings2);
			
			// Puts the connection name into the connection bar, if the control exposes the
			// non-scriptable interface.
			SetTitlebarInConnectionBar(connection);

			// Must be last.
			SetRdpHyperV(connection, msRdpClientAdvancedSettings7, port);

			ViewOnly(false);
			return true;
		}

		public override void Terminate()
		{
			if (!_IsTerminated)
			{
				View.RemoveObserver(this, (NSString)"frame", IntPtr.Zero);
				View.DidEndLiveResize -= EmbeddedRDPViewController_DidEndLiveResize;

				if (_ReconnectAttemptTimer != null)
				{
					_ReconnectAttemptTimer.Stop();
					_ReconnectAttemptTimer.Elapsed -= ReconnectAttemptTimer_Elapsed;
				}
				if (_ResizeTimer != null)
				{
					_ResizeTimer.Stop();
					_ResizeTimer.Elapsed -= ResizeTimer_Elapsed;
				}

				_IsTerminated = true;
			}
			base.Terminate();
		}

		public void ToggleFullscreen()
		{
			// No-op without a control. Otherwise it flips the control's current full screen state.
			if (Client == null)
			{
				return;
			}
			Client.FullScreen = !Client.FullScreen;
		}

		public void ViewOnly(bool value)
		{
		}

		/** Support Methods **/
		
		protected static bool ConnectToAdministerServer(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// True for a console connection or either admin session open mode. Example: a normal
			// connection opened in AdminSessionFullScreen mode yields true.
			return connection.Console || openConnectionMode == OpenConnectionMode.AdminSession || openConnectionMode == OpenConnectionMode.AdminSessionFullScreen;
		}

		protected static int GetPerformanceFlags(Connection connection)
		{
			// Builds the bitmask by adding one distinct bit per enabled option, so the sum is the
			// same as a bitwise OR. Example: DisableWallpaper (0x1) and DisableThemes (0x8) give
			// 0x9. Adding FontSmoothing (0x80) gives 0x89.
			int flags = 0;


			if (connection.DisableCursorSetting)
			{
				flags = flags + 0x0000040;
			}

			if (connection.DisableFullWindowDrag)
			{
				flags = flags + 0x0000002;
			}

			if (connection.DisableMenuAnims)
			{
				flags = flags + 0x0000004;
			}

			if (connection.DisableThemes)
			{
				flags = flags + 0x0000008;
			}

			if (connection.DisableWallpaper)
			{
				flags = flags + 0x0000001;
			}

			if (connection.DesktopComposition)
			{
				flags = flags + 0x0000100;
			}

			if (connection.FontSmoothing)
			{
				flags = flags + 0x0000080;
			}

			return flags;
		}

		protected virtual void CloseClient()
		{
			try
			{
				// Only a live connection is ended. A per-connection True always logs off, a
				// per-connection Default logs off when the global option is on, and any other
				// value disconnects.
				if (Client.Connected != 0)
				{
					if ((OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default) || Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
					{
						LogOffManager.LogOffConnection(Connection);
					}
					else
					{
						Client.Disconnect();
					}
				}

				// Waits until the client reports zero connections, letting pending run loop
				// events run between checks, and gives up after ten seconds.
				DateTime waitDeadline = DateTime.UtcNow.AddSeconds(10);
				while (Client.Connected > 0 && DateTime.UtcNow < waitDeadline)
				{
					NSRunLoop.Current.RunUntil(NSDate.FromTimeIntervalSinceNow(0.05));
				}
			}
			catch (AccessViolationException ex)
			{
			}
			catch (System.Runtime.InteropServices.InvalidComObjectException ex)
			{
				// déjà libéré
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// on est en train de tout libérer, on peut mettre un breakpoint pour tracer l'erreur, mais c'est acceptable d'être ici
			}
		}

		/// <summary>
		/// Called by Connect after the session starts.
		/// </summary>
		protected void KeepAlive()
		{
		}

		/// <summary>
		/// Only acts when a user name is set but no password is stored on the connection. It first
		/// reads the credential saved under a target built from the server. If that has a password,
		/// or the connection prompts for credentials anyway, it returns without asking. Otherwise
		/// it shows a login dialog and stores the entered password on the connection. Every path
		/// returns true.
		/// </summary>
		protected bool PrepareCredentials(Connection connection, string server)
		{
			string targetname, login, password;

			if (!string.IsNullOrEmpty(connection.RDP.UserName))
			{
				if (string.IsNullOrEmpty(connection.RDP.Password))
				{
					targetname = new Services.RDPService().BuildCredentialTarget(server);
					bool result = new Services.CredentialService().Read(targetname, out login, out password);

					if (!string.IsNullOrEmpty(password) || connection.PromptCredentials)
					{
						return true;
					}

					Services.IUserLoginResult loginResult = UIService.ShowUserLogin(connection.RDP.Password);
					connection.RDP.Password = loginResult.Password;
				}
			}
			return true;
		}

		/// <summary>
		/// Suppression during Reconnecting comes before everything else, so the CredSSP retry,
		/// error messages and auto close are all skipped.
		/// </summary>
		protected virtual void RdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
		{
			// If we're reconnecting (probably due to resizing) suppress any error handling
			if (Reconnecting)
			{
				return;
			}

			//discReason == 1033 -> license has expired and cached version is not available any more.
			//discReason == 2825 -> credSSP encryption oracle remediation: Encrypted credentials are not supported.

			if (e.discReason == 2825 || e.discReason == 1033)
			{
				// For the two reasons listed above, CredSSP is switched on and Connect is called
				// again, once per controller and only if CredSSP was off. The early return skips
				// the error message and tab closing for that disconnect.
				if (!_ManualNLAActivation)
				{
					if(!Client.AdvancedSettings7.EnableCredSspSupport)
					{
						Client.AdvancedSettings7.EnableCredSspSupport = true;
						_ManualNLAActivation = true;
						Connect();
						return;
					}
				}
			}

			switch (e.discReason)
			{
				case 1:
				case 2:
				case 3:
					//ignore this values since they are the 'success' error code.
					break;
				default:
					// The control supplies the description from the reason and its extended
					// reason. An empty description shows nothing, and a global option can silence
					// all of these messages.
					var errorMessage = Client.GetErrorDescription((uint)e.discReason, (uint)Client.ExtendedDisconnectReason);
					if (!string.IsNullOrEmpty(errorMessage))
					{
						if (!OptionManager.Options.DisableEmbeddedRDPErrorMessage)
						{
							var userAck = UIService.ShowMessageBox(errorMessage, null, null);
						}
					}

					break;
			}

			if (OptionManager.Options.DebugLevel > 0)
			{
				LogManager.LogInfo("DisconnectReason : " + e.discReason + " - " + Client.ExtendedDisconnectReason);
			}

			// The late-close timer closes the tab afterwards rather than inside this event
			// handler.
			if (OptionManager.Options.AutoCloseTabOnDisconnect)
			{
				LateCloseTimer.Enabled = true;				
			}			
			// Refreshes the main window's control states to reflect the disconnect.
			Kernel.UIService.MainForm.SetControlStates();
		}

		protected virtual void RdpClient_OnFatalError(object sender, IMsTscAxEvents_OnFatalErrorEvent e)
		{
			// Fatal errors are only logged here. Subclasses may override this.
			LogManager.LogSilentError("RDP fatal error : " + e.errorCode, true);
		}

		protected void RdpClient_OnWarning(object sender, IMsTscAxEvents_OnWarningEvent e)
		{
			LogManager.LogInfo("RDP control warning : " + e.warningCode);
		}

		protected virtual void SetEvents()
		{
			// Removing before adding leaves exactly one subscription per handler. Connect runs
			// again on every reconnect and CredSSP retry and calls this each time.
			Client.OnWarning -= RdpClient_OnWarning;
			Client.OnDisconnected -= RdpClient_OnDisconnected;
			Client.OnFatalError -= RdpClient_OnFatalError;

			Client.OnWarning += RdpClient_OnWarning;
			Client.OnDisconnected += RdpClient_OnDisconnected;
			Client.OnFatalError += RdpClient_OnFatalError;
		}
		
		protected void SetRdpClientAdvancedSettings(Connection connection, OpenConnectionMode openConnectionMode, string server, IMsRdpClientAdvancedSettings rdpClientAdvancedSettings, int port)
		{
			if (rdpClientAdvancedSettings == null)
			{
				return;
			}
			// An Azure role name takes precedence and builds a load-balance string from the role
			// name and instance id. Otherwise any configured LoadBalanceInfo is passed on as it
			// is.
			if (!string.IsNullOrEmpty(connection.RDP.AzureRoleName))
			{
				rdpClientAdvancedSettings.LoadBalanceInfo = $"tsv://MS Terminal Services Plugin.1.{connection.RDP.AzureRoleName}/instanceId={connection.RDP.AzureInstanceID}";
			}
			else if (!string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
			{
				rdpClientAdvancedSettings.LoadBalanceInfo = connection.RDP.LoadBalanceInfo;
			}

			// The control takes 1 for allowed and -1 for not allowed, not a bool.
			if (connection.RDP.AllowBackgroundInput)
			{
				rdpClientAdvancedSettings.allowBackgroundInput = 1;
			}
			else
			{
				rdpClientAdvancedSettings.allowBackgroundInput = -1;
			}

			rdpClientAdvancedSettings.DisplayConnectionBar = connection.DisplayConnectionBar;
			rdpClientAdvancedSettings.PinConnectionBar = connection.RDP.BarPinned;

			// 100 and values of zero or less leave the control's own interval untouched. Example:
			// 50 is applied and 100 is not.
			if (connection.RDP.MinInputSendInterval != 100)
			{
				if (connection.RDP.MinInputSendInterval > 0)
				{
					rdpClientAdvancedSettings.minInputSendInterval = connection.RDP.MinInputSendInterval;
				}
			}

			// A per-connection keyboard layout wins. An empty one falls back to the global option,
			// and an empty global value leaves the control's layout unchanged.
			string layout = connection.RDP.KeyboardLayoutStr;
			if (string.IsNullOrEmpty(layout))
			{
				layout = OptionManager.Options.RDPKeyboardLayout;
			}

			if (!string.IsNullOrEmpty(layout))
			{
				rdpClientAdvancedSettings.KeyBoardLayoutStr = layout;
			}

			// Configured in seconds and applied only above 10, converted to milliseconds. Example:
			// 30 becomes 30000 and 10 is ignored.
			if (connection.RDP.KeepAliveInterval > 10)
			{
				rdpClientAdvancedSettings.keepAliveInterval = connection.RDP.KeepAliveInterval * 1000;
			}
			if (connection.RDP.MinutesToIdleTimeout > 0)
			{
				rdpClientAdvancedSettings.MinutesToIdleTimeout = connection.RDP.MinutesToIdleTimeout;
			}

			// in legacy mode, we connect to admin session via SetRdpClientAdvancedSettings5.
			if (openConnectionMode != OpenConnectionMode.Legacy)
			{
				// Skipped in Legacy mode. Settings5 and Settings6 apply the same test again.
				rdpClientAdvancedSettings.ConnectToServerConsole = ConnectToAdministerServer(connection, openConnectionMode);
			}

			rdpClientAdvancedSettings.PerformanceFlags = GetPerformanceFlags(connection);

			// A stored password is sent only outside the Mstsc, AdminSessionFullScreen and
			// DisableEnhancedMode modes, and only when the connection does not prompt for
			// credentials. Without a stored password, those same conditions allow a lookup of the
			// saved credential by server, and a missing password becomes an empty string.
			if (!string.IsNullOrEmpty(connection.RDP.Password))
			{
				if ((openConnectionMode != OpenConnectionMode.Mstsc && openConnectionMode != OpenConnectionMode.AdminSessionFullScreen && openConnectionMode != OpenConnectionMode.DisableEnhancedMode) &&
				    !connection.PromptCredentials)
				{
					rdpClientAdvancedSettings.ClearTextPassword = connection.RDP.Password;
				}
			}
			else
			{
				bool doNotUseSavedCredential = openConnectionMode == OpenConnectionMode.Mstsc || openConnectionMode == OpenConnectionMode.AdminSessionFullScreen || openConnectionMode == OpenConnectionMode.DisableEnhancedMode;

				if (!doNotUseSavedCredential)
				{
					if (!connection.PromptCredentials)
					{
						var targetname = RDPService.BuildCredentialTarget(server);
						bool pwasfound = CredentialService.Read(targetname, out string login, out string password);
						rdpClientAdvancedSettings.ClearTextPassword = StringUtils.NullToEmpty(password);
					}
				}
			}

			// Only a port found in the Url is applied. The -1 for 'no port' leaves the control's
			// port unchanged.
			if (port > 0)
			{
				rdpClientAdvancedSettings.RDPPort = port;
			}

			if (connection.RDP.LoadAddOnsMode == DefaultBoolean.True)
			{
				// Plugin DLLs are loaded only when add-ons are explicitly enabled, and only if
				// RDPService returns a non-empty list.
				var plugins = RDPService.GetRdpPluginDlls();

				if (!string.IsNullOrEmpty(plugins))
				{
					rdpClientAdvancedSettings.PluginDlls = plugins;
				}
			}

			// A disabled bitmap cache maps to 0 and an enabled one to 1.
			rdpClientAdvancedSettings.BitmapPersistence = connection.DisableBitmapCache ? 0 : 1;
		}
		
		protected void SetRdpClientAdvancedSettings2(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings2 rdpClientAdvancedSettings2)
		{
			if (rdpClientAdvancedSettings2 == null)
			{
				return;
			}
			
			// The control's own automatic reconnection is always turned off.
			rdpClientAdvancedSettings2.EnableAutoReconnect = false;
		}

		protected void SetRdpClientAdvancedSettings4(Connection connection, IMsRdpClientAdvancedSettings4 rdpClientAdvancedSettings4)
		{
			if (rdpClientAdvancedSettings4 == null)
			{
				return;
			}

			// The connection's authentication level is mapped to the control's integer value by
			// RDPService.
			rdpClientAdvancedSettings4.AuthenticationLevel = RDPService.GetAuthentificationLevelIntValue(connection.AuthentificationLevel);
		}
		
		protected void SetRdpClientAdvancedSettings5(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings5 rdpClientAdvancedSettings5)
		{
			if (rdpClientAdvancedSettings5 == null)
			{
				return;
			}

			// Copies the per-connection redirection choices onto the control. Drive redirection
			// goes through SetRedirectDrives because it can select single drives.
			rdpClientAdvancedSettings5.RedirectDevices = connection.UsesDevices;
			rdpClientAdvancedSettings5.RedirectClipboard = connection.UsesClipboard;
			rdpClientAdvancedSettings5.RedirectSmartCards = connection.UsesSmartDevices;
			SetRedirectDrives(connection, rdpClientAdvancedSettings5);
			rdpClientAdvancedSettings5.RedirectPorts = connection.UsesSerialPorts;
			rdpClientAdvancedSettings5.RedirectPrinters = connection.UsesPrinters;

			if (openConnectionMode != OpenConnectionMode.Legacy)
			{
				rdpClientAdvancedSettings5.ConnectToServerConsole = ConnectToAdministerServer(connection, openConnectionMode);
			}
		}
		
		protected void SetRdpClientAdvancedSettings6(Connection connection, OpenConnectionMode openConnectionMode, IMsRdpClientAdvancedSettings6 rdpClientAdvancedSettings6)
		{
			if (rdpClientAdvancedSettings6 == null)
			{
				return;
			}

			if (openConnectionMode != OpenConnectionMode.Legacy)
			{
				// Outside Legacy mode, both the console and the administer-server flags are set
				// from the same test.
				rdpClientAdvancedSettings6.ConnectToServerConsole = ConnectToAdministerServer(connection, openConnectionMode);
				rdpClientAdvancedSettings6.ConnectToAdministerServer = ConnectToAdministerServer(connection, openConnectionMode);
				LogManager.LogDebug("set ConnectToAdministerServer via SetRdpClientAdvancedSettings6:", DebugLevel.Debug);
			}

			// Sets CredSSP from the connection's NLA setting. OnDisconnected may later switch it
			// on for a retry, and SetRdpHyperV forces it on for Hyper-V connections.
			rdpClientAdvancedSettings6.EnableCredSspSupport = connection.RDP.NetworkLevelAuthentication;
			rdpClientAdvancedSettings6.EnableTlsSecurity = connection.RDP.TlsSecurity;
		}

		protected void SetRdpClientAdvancedSettings7(Connection connection, IMsRdpClientAdvancedSettings7 rdpClientAdvancedSettings7)
		{
			if (rdpClientAdvancedSettings7 == null)
			{
				return;
			}

			// Unknown leaves the control's own network connection type in place. Every other value
			// is passed as its numeric enum value.
			if (connection.RDP.ConnectionType != RDPNetworkConnectionType.Unknown)
			{
				rdpClientAdvancedSettings7.NetworkConnectionType = (uint) connection.RDP.ConnectionType;
			}
			rdpClientAdvancedSettings7.RedirectDirectX = connection.RDP.RedirectDirectX;
			rdpClientAdvancedSettings7.AudioCaptureRedirectionMode = connection.RDP.AudioCaptureRedirectionMode;
			rdpClientAdvancedSettings7.AudioQualityMode = (uint) connection.RDP.AudioQualityMode;
			rdpClientAdvancedSettings7.EnableSuperPan = connection.RDP.MultiMonitors;
			rdpClientAdvancedSettings7.VideoPlaybackMode = (uint) connection.RDP.VideoPlaybackMode;
		}
		
		protected void SetRdpClientAdvancedSettings8(Connection connection, IMsRdpClientAdvancedSettings8 rdpClientAdvancedSettings8)
		{
			if (rdpClientAdvancedSettings8 == null)
			{
				return;
			}
			

			rdpClientAdvancedSettings8.BandwidthDetection = connection.RDP.BandWidthAutoDetect;

			RDPClientSpec spec = connection.RDP.ClientSpec;
			// A Default client spec falls back to the global option before RDPService converts it.
			if (spec == RDPClientSpec.Default)
			{
				spec = OptionManager.Options.DefaultRDPClientSpec;
			}
			rdpClientAdvancedSettings8.ClientProtocolSpec = RDPService.ToClientProtocolSpec(spec);
		}

		protected void SetRdpClientSecuredSettings(Connection connection, IMsRdpClientSecuredSettings rdpClientSecuredSettings)
		{
			if (rdpClientSecuredSettings != null)
			{
				// Audio redirection and keyboard hook modes are converted from the connection's
				// settings by RDPService.
				rdpClientSecuredSettings.AudioRedirectionMode = RDPService.GetSoundHookIntValue(connection.SoundHook);
				rdpClientSecuredSettings.KeyboardHookMode = RDPService.GetKeyboardHookIntValue(connection.KeyboardHook);
			}
		}

		protected virtual void SetRdpClientTransportSettings2(Connection connection, IMsRdpClientTransportSettings2 rdpClientTransportSettings2)
		{
			if (rdpClientTransportSettings2 != null)
			{
				try
				{
					// Gateway settings are written in this order. Credential source and profile
					// usage come first, then host and credentials only when a gateway host name is
					// set, then usage method and credential sharing in every case.
					rdpClientTransportSettings2.GatewayCredsSource = (uint) connection.RDP.GatewayCredentialsSource;
					rdpClientTransportSettings2.GatewayProfileUsageMethod = (uint) connection.RDP.GatewayProfileUsageMethod;

					if (!string.IsNullOrEmpty(connection.RDP.GatewayHostname))
					{
						rdpClientTransportSettings2.GatewayHostname = connection.RDP.GatewayHostname;

						// With PromptCredentialOnce, the main RDP user, domain and password also
						// serve as the gateway credentials. They are saved under the gateway host
						// name, and GatewayCredSharing is set to 1 below.
						if (connection.RDP.PromptCredentialOnce)
						{
							var login = VariableManager.ExpandVariables(connection.RDP.UserName);
							var domain = VariableManager.ExpandVariables(connection.RDP.Domain);
							var password = StringUtils.NullToEmpty(connection.RDP.Password);

							rdpClientTransportSettings2.GatewayUsername = login;
							rdpClientTransportSettings2.GatewayDomain = domain;
							rdpClientTransportSettings2.GatewayPassword = password;

							WriteCredentialForGateway(connection.RDP.GatewayHostname, DomainManager.GetUserFullName(domain, login), password);
						}
						else
						{
							// If the gateway password is empty and the vault option is on, the
							// credential saved under the gateway host name is used, but only when
							// both login and password are non-empty. Otherwise the configured
							// gateway user, domain and password are applied, with user and domain
							// expanded.
							if (string.IsNullOrEmpty(connection.RDP.GatewayPassword) && OptionManager.Options.FindRDPGatewayInWindowsVault)
							{
								if (CredentialService.Read(connection.RDP.GatewayHostname, out string login, out string password) &&
								    !string.IsNullOrEmpty(login) &&
								    !string.IsNullOrEmpty(password))
								{
									rdpClientTransportSettings2.GatewayUsername = login;
									rdpClientTransportSettings2.GatewayPassword = password;
								}
							}
							else
							{
								rdpClientTransportSettings2.GatewayUsername = VariableManager.ExpandVariables(connection.RDP.GatewayUserName);
								rdpClientTransportSettings2.GatewayDomain = VariableManager.ExpandVariables(connection.RDP.GatewayDomain);
								rdpClientTransportSettings2.GatewayPassword = connection.RDP.GatewayPassword;
							}
						}
					}
					rdpClientTransportSettings2.GatewayUsageMethod = (uint) connection.RDP.GatewayUsageMethod;

					if (connection.RDP.PromptCredentialOnce)
					{
						rdpClientTransportSettings2.GatewayCredSharing = 1;
					}
					else
					{
						rdpClientTransportSettings2.GatewayCredSharing = 0;
					}
				}
				catch (NotImplementedException ex)
				{
					// would break in some unsupported client (appears to be MSTSC < 8)
				}
			}
		}
		
		/// <summary>
		/// Called last in Setup so that its values win over those the earlier setters wrote to the
		/// same properties, such as EnableCredSspSupport from the NLA setting and RDPPort from the
		/// Url. It does nothing unless a Hyper-V instance id is set.
		/// </summary>
		protected void SetRdpHyperV(Connection connection, IMsRdpClientAdvancedSettings7 advancedSettings8, int port)
		{
			if (advancedSettings8 == null)
			{
				return;
			}
			
			if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
			{
				// A port from the Url is kept. Only when none was found is 2179 used.
				if (port <= 0)
				{
					advancedSettings8.RDPPort = 2179;
				}

				// Example: instance id 'abc' with enhanced session mode gives the PCB string
				// 'abc;EnhancedMode=1'.
				var pcbSetting = StringUtils.NullToEmpty(connection.RDP.HyperVInstanceID);
				if(connection.RDP.UseEnhancedSessionMode)
				{
					pcbSetting += ";EnhancedMode=1";
				}

				//allow connection to hyper v host even if hostname can't be resolved
				Client.VMConnectMode = true;
				//https://technet.microsoft.com/en-us/library/cc180673.aspx
				Client.SendPreconnectionPdu = true;

				advancedSettings8.PCB = pcbSetting;

				//mandatory
				advancedSettings8.EnableCredSspSupport = true;
				advancedSettings8.NegotiateSecurityLayer = false;
            }
        }
        
        /// <summary>
        /// Hard-drive redirection off disables it entirely. On with an empty list, or a list whose
        /// first entry is "True", redirects all drives.
        /// </summary>
        protected virtual void SetRedirectDrives(Connection connection, IMsRdpClientAdvancedSettings5 advancedSettings6)
		{
			try
			{
				// Enable all drives if ALL selected or none selected (fix issue #138)
				if (connection.UsesHardDrives)
				{
					if (ArrayUtils.IsNullOrEmpty(connection.RDP.RedirectedDrives) || connection.RDP.RedirectedDrives[0] == "True")
					{
						advancedSettings6.RedirectDrives = true;
					}
					else
					{
						// For a specific list, each local drive in the control's drive collection
						// is marked for redirection when its drive letter matches any listed
						// entry. If the control does not expose this interface, all drives are
						// redirected instead.
						IMsRdpClientNonScriptable3 client3 = Client.GetOcx() as IMsRdpClientNonScriptable3;

						if (client3 != null)
						{
							for (int i = 0; i < client3.DriveCollection.DriveCount; i++)
							{
								IMsRdpDrive r = client3.DriveCollection.DriveByIndex((uint) i);

								foreach (string s in connection.RDP.RedirectedDrives)
								{
									if (SystemUtils.GetDriveLetter(r.Name) == SystemUtils.GetDriveLetter(s))
									{
										r.RedirectionState = true;
									}
								}
							}
						}
						else
						{
							advancedSettings6.RedirectDrives = true;
						}
					}
				}
				else
				{
					advancedSettings6.RedirectDrives = false;
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// COM errors while selecting drives are only logged, and Setup carries on.
				var userAck = LogManager.LogDebug(ex);
			}
		}

		protected void SetTscAdvancedSettings(Connection connection, IMsTscAdvancedSettings tscAdvancedSettings)
		{
			if (tscAdvancedSettings == null)
			{
				return;
			}

			// Compression is passed as 1 or 0.
			tscAdvancedSettings.Compress = connection.RDP.Compression ? 1 : 0; // fix issue #141
			tscAdvancedSettings.allowBackgroundInput = -1;
		}

		protected void SetTscSecureSettings(Connection connection, IMsTscSecuredSettings tscSecuredSettings)
		{
			if (tscSecuredSettings != null)
			{
				// Start program and working directory are set only when an alternate shell is
				// given. A blank shell leaves both untouched.
				if (string.IsNullOrWhiteSpace(connection.AlternateShell))
				{
					return;
				}

				tscSecuredSettings.StartProgram = connection.AlternateShell;
				tscSecuredSettings.WorkDir = connection.ShellWorkingDirectory;
			}
		}
		
		private static void WriteCredentialForGateway(string name, string login, string value)
		{
			// Nothing is written without a gateway host name to store the credential under.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			bool writeResult = CredentialService.Write(name, login, value, "Saved by RDM for RDP Gateway authentication.");
		}
		
		private void ResizeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopping first makes each timer start fire once.
			_ResizeTimer.Stop();

			if (!Connected)
			{
				return;
			}

			try
			{
				// Full screen sessions are not resized. Exceptions are logged at debug level and
				// dropped, since this runs on a timer thread.
				if (!Client.FullScreen)
				{
					SetDesktopSize(true);
				}
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}
		}

		private void ReconnectAttemptTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Refills the attempt count the same way the constructor does.
			ReconnectAttemptCount = Connection?.RDP?.AutoReconnectionAttempts ?? 5;
		}
		
		private void DockSize(Connection connection, IMsRdpClientAdvancedSettings advancedSettings)
		{
			// Uses the main destination screen's full bounds and keeps the current size if no
			// screen is found. SmartSizing is always written, true only in SmartSizing mode.
			IScreen screen = ScreenHelperService.GetMainDestinationScreen();
			if (screen != null)
			{
				Client.DesktopWidth = (int)screen.Bounds.Width;
				Client.DesktopHeight = (int)screen.Bounds.Height;
			}
			advancedSettings.SmartSizing = RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing;
		}
		
		private void DockSizeWorkingArea(Connection connection, IMsRdpClientAdvancedSettings advancedSettings)
		{
			IScreen screen = ScreenHelperService.GetMainDestinationScreen();
			if (screen != null)
			{
				Client.DesktopWidth = (int)screen.WorkingArea.Width;
				int height = (int)screen.WorkingArea.Height;
				// For a docked connection with window chrome accommodation, 22 pixels are
				// subtracted, plus 25 more when tabs are shown. Example: a working area 900 high
				// gives 878, or 853 with tabs.
				if (!connection.Undocked)
				{
					if (connection.RDP.AccomodateWindowChromeMac)
					{
						height -= 22;
						if(OptionManager.Options.ShowTabsOnUndockedWindows)
						{
							height -= 25;
						}
					}
				}
				Client.DesktopHeight = height;
			}
			advancedSettings.SmartSizing = RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing;
		}
		
		private void SetTitlebarInConnectionBar(Connection connection)
		{
			// Works only when the control exposes the non-scriptable interface, and does nothing
			// otherwise.
			var ocx = this.Client?.GetOcx() as IMsRdpClientNonScriptable3;
			if (ocx != null)
			{
				ocx.ConnectionBarText = connection.Name;
			}
		}
		
		private bool SetDesktopSize(bool resizeOnly)
		{
			if (!Connected)
			{
				return false;
			}

			try
			{
				// Timer ticks arrive on a worker thread, so the reconnect is marshalled to the UI
				// thread. Reconnect then applies the control's current size through ContainerSize.
				UIService.Invoke(() =>
				                    {
					                    Reconnect();
				                    });

				return true;
			}
			catch (Exception ex)
			{
				UIService.Invoke(() =>
				                    {
					                    var userAck = LogManager.LogDebug(ex);
				                    });
			}

			return false;
		}
		
		private void ResizeView()
		{
			if (View == null)
			{
				return;
			}
			
			// Views smaller than 300 in either dimension are ignored. Example: 800x250 triggers
			// nothing.
			if (View.Frame.Width < 300 || View.Frame.Height < 300)
			{
				return;
			}

			if (SmartResolution)
			{
				// Stop then Start restarts the 500 ms countdown, so a burst of frame changes
				// produces one reconnect.
				_ResizeTimer.Stop();
				_ResizeTimer.Start();
			}
		}
		
		private void EmbeddedRDPViewController_DidEndLiveResize()
		{
			// A live resize that ends goes through the same size checks and timer restart as
			// ordinary frame changes.
			if (SmartResolution)
			{
				ResizeView();
			}
		}
	}
}
