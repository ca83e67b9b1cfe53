/*
 * Hosts an embedded RDP session view on macOS and drives its life cycle: connecting, reconnecting,
 * disconnecting, logging off, closing the tab automatically and supplying frames to the session
 * recorder. LoadView creates the view and hooks its connect events, Setup configures it and starts
 * watching its size, and Terminate or Release undo those hooks and stop the three timers. View
 * errors and unexpected terminations feed HandleDisconnection, which spends a reconnection budget
 * that a one-minute timer refills. Resizes are debounced through a 500 ms timer before a smart
 * reconnect, and timer callbacks hand view work back to Kernel.UIService.
 */
using RemoteDesktopManager.Mac.Core.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using System.Timers;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Kernel = Daldevel.RemoteDesktopManager.Managers.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Controller for one embedded RDP tab; besides the view life cycle it serves jump-agent
	/// messages through IJumpView and session thumbnails for recording.
	/// </summary>
	public class EmbeddedFreeRDPAPIViewController : BaseEmbeddedViewController, IJumpView, Client.IWebMRecordingViewController, Client.IRecordingViewController
	{
		/// <summary>
		/// Ribbon and context menu commands; SetControlStates sets their visibility, and
		/// ContextualActions lists only the visible ones.
		/// </summary>
		private readonly Client.IToolStripMenuItem viewOnlyMenuItem;
		private readonly Client.IToolStripMenuItem sendStartScreenMenuItem;
		private readonly Client.IToolStripMenuItem sendAppSwitchMenuItem;
		private readonly Client.IToolStripMenuItem sendCharmsMenuItem;
		private readonly Client.IToolStripMenuItem sendAppBarMenuItem;
		private readonly Client.IToolStripMenuItem sendCtrlAltDeleteMenuItem;
		/// <summary>
		/// Fires every 500 ms once enabled after a disconnect, until CloseConnection or
		/// NotifyPinnedClose disables it.
		/// </summary>
		private readonly Timer autoCloseTimer;
		/// <summary>
		/// Refills remainingReconnectionAttempts every minute so that only rapid failures use up
		/// the budget.
		/// </summary>
		private readonly Timer reconnectionAttemptsResetTimer;
		/// <summary>
		/// Debounce timer for smart reconnects; QueueSmartReconnect restarts it and its handler
		/// stops it, so it fires once per burst.
		/// </summary>
		private readonly Timer smartReconnectTimer;
		/// <summary>
		/// Set once a disconnection is final; View_OnUnexpectedTermination ignores terminations
		/// while it is true, and a new connect clears it.
		/// </summary>
		private bool isDisconnected;
		private OpenConnectionMode openConnectionMode;
		/// <summary>
		/// Set when Terminate starts; makes Connected report false and makes late view error
		/// callbacks do nothing.
		/// </summary>
		private bool isTerminating;
		/// <summary>
		/// Error handlers test the old value and then decrement it, so it can go below zero until
		/// the reset timer refills it.
		/// </summary>
		private int remainingReconnectionAttempts;
		/// <summary>
		/// Mirrors the view's read-only state for the menu check mark and icon.
		/// </summary>
		private bool isViewOnly;
		private bool isTerminated;

		public EmbeddedFreeRDPAPIViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
		{
			// Uses the connection's configured attempt count, or 5 when the result or its
			// connection is null.
			remainingReconnectionAttempts = embeddedConnectionResult?.Connection?.RDP.AutoReconnectionAttempts ?? 5;
			// Created disabled; only a disconnect enables it.
			autoCloseTimer = new Timer(500) { Enabled = false };
			autoCloseTimer.Elapsed += AutoCloseTimer_Elapsed;
			// Started right away and left running until Terminate.
			reconnectionAttemptsResetTimer = new Timer(60000);
			reconnectionAttemptsResetTimer.Elapsed += ReconnectionAttemptsResetTimer_Elapsed;
			reconnectionAttemptsResetTimer.Start();

			// Not started here; QueueSmartReconnect starts it.
			smartReconnectTimer = new Timer(500);
			smartReconnectTimer.Elapsed += SmartReconnectTimer_Elapsed;

			sendCtrlAltDeleteMenuItem = new Client.ToolStripMenuItem
			{
				LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
				RibbonLargeImage = ImageResources.RibbonControlAltDeleteLarge,
				RibbonSmallImage = ImageResources.RibbonControlAltDeleteSmall,
				Name = "SendCtrlAltDelete",
				Text = UIResources.mnuSendCtrlAltDelete,
				Command = new Client.Command { Target = this, Handler = mnuSendCtrlAltDelete_Click }
			};

			sendCharmsMenuItem = new Client.ToolStripMenuItem
			{
				RibbonLargeImage = ImageResources.RibbonCharmsLarge,
				RibbonSmallImage = ImageResources.RibbonCharmsSmall,
				Name = "SendRemoteSessionActionCharms",
				Text = UIResources.mnuSendRemoteSessionActionCharms,
				Command = new Client.Command { Target = this, Handler = mnuSendRemoteSessionActionCharms_Click }
			};

			sendAppBarMenuItem = new Client.ToolStripMenuItem
			{
				RibbonLargeImage = ImageResources.RibbonAppBarLarge,
				RibbonSmallImage = ImageResources.RibbonAppBarSmall,
				Name = "SendRemoteSessionActionAppbar",
				Text = UIResources.mnuSendRemoteSessionActionAppbar,
				Command = new Client.Command { Target = this, Handler = mnuSendRemoteSessionActionAppBar_Click }
			};

			sendStartScreenMenuItem = new Client.ToolStripMenuItem
			{
				RibbonLargeImage = ImageResources.RibbonStartScreenLarge,
				RibbonSmallImage = ImageResources.RibbonStartScreenSmall,
				Name = "SendRemoteSessionActionStartScreen",
				Text = UIResources.mnuSendRemoteSessionActionStartScreen,
				Command = new Client.Command { Target = this, Handler = mnuSendRemoteSessionActionStartScreen_Click }
			};

			sendAppSwitchMenuItem = new Client.ToolStripMenuItem
			{
				RibbonLargeImage = ImageResources.RibbonAppSwitchLarge,
				RibbonSmallImage = ImageResources.RibbonAppSwitchSmall,
				Name = "SendRemoteSessionActionAppSwitch",
				Text = UIResources.mnuSendRemoteSessionActionAppSwitch,
				Command = new Client.Command { Target = this, Handler = mnuSendRemoteSessionActionAppSwitch_Click }
			};

			viewOnlyMenuItem = new Client.ToolStripMenuItem
			{
				LargeImage = ImageResources.RibbonViewOnlyLarge,
				RibbonLargeImage = ImageResources.RibbonViewOnlyLarge,
				RibbonSmallImage = ImageResources.RibbonViewOnlySmall,
				Name = "ViewOnly",
				Text = UIResources.mnuViewOnly,
				Command = new Client.Command { Target = this, Handler = mnuViewOnly_Click }
			};
		}

		/// <summary>
		/// Typed access to the base view; returns null if the base view has already been disposed,
		/// which is why several callers check for null.
		/// </summary>
		public EmbeddedFreeRDPAPIView View
		{
			get
			{
				try
				{
					return base.View as EmbeddedFreeRDPAPIView;
				}
				catch (ObjectDisposedException e)
				{
					LogManager.LogSilentError(e);
				}

				return null;
			}
			set { base.View = value; }
		}

		/// <summary>
		/// isTerminating is checked first so a tab being torn down reports itself disconnected even
		/// if the view still says connected.
		/// </summary>
		public override bool Connected => !isTerminating && View != null && View.Connected;

		public override bool IsRDP => true;

		/// <summary>
		/// Agent logoff needs the enterprise edition and an open jump channel on this view.
		/// </summary>
		public bool IsAgentLogOffAvailable => RegistrationManager.IsEnterpriseEdition && JumpManager.IsChannelOpened(JumpClient, null);

		public IJumpClient JumpClient => View;

		public bool IsChannelOpened(string channelName = "")
		{
			return JumpManager.IsChannelOpened(JumpClient, channelName);
		}

		/// <summary>
		/// Stops the auto-close timer first so it cannot fire again while the base class handles
		/// the pinned close.
		/// </summary>
		public override void NotifyPinnedClose()
		{
			autoCloseTimer.Enabled = false;
			ThreadManager.Invoke(() => { base.NotifyPinnedClose(); }, false);
		}

		public override bool Connect()
		{
			return View.Connect();
		}

		/// <summary>
		/// Runs the base step and then ends the session; see DisconnectSession for the logoff
		/// versus disconnect choice.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();
			DisconnectSession();
		}

		/// <summary>
		/// A new filtered array is built on each read, so visibility changes from SetControlStates
		/// show up on the next access.
		/// </summary>
		public override IEnumerable<Client.IToolStripMenuItem> ContextualActions => new List<Client.IToolStripMenuItem>
		{
			sendCtrlAltDeleteMenuItem,
			sendCharmsMenuItem,
			sendAppBarMenuItem,
			sendStartScreenMenuItem,
			sendAppSwitchMenuItem,
			viewOnlyMenuItem
		}.Where(action => action.Visible).ToArray();

		/// <summary>
		/// The rendering engine is fixed when the view is created; GetRenderingEngine resolves the
		/// per-connection or global choice.
		/// </summary>
		public override void LoadView()
		{
			View = new EmbeddedFreeRDPAPIView(GetRenderingEngine(Connection))
			{
				BackgroundColour = Client.ColorConstants.DefaultBackground,
				Text = UIResources.lblNotConnected.ToNSString(),
				PreventDrawingWithSubViews = false
			};

			View.OnWillConnect += View_OnWillConnect;
			View.OnDidConnect += View_OnDidConnect;
			View.OnDidDisconnect += View_OnDidDisconnect;
		}

		/// <summary>
		/// Does nothing when not connected. UserInitiatedLogOff is set before any keys are sent so
		/// the view can treat the coming disconnect as user-initiated.
		/// </summary>
		public override void LogOffMacro()
		{
			if (!Connected)
				return;

			View.UserInitiatedLogOff = true;

			// Session host servers get a single key combination; other servers get two
			// combinations with a 250 ms pause between them.
			if (Connection != null && Connection.IsOfServerRole(ServerFeatureRole.RemoteDesktopSessionHost))
			{
				View.SendKeyCombination(46U, 29U, 0, 0);
			}
			else
			{
				View.SendKeyCombination(19U, 91U, 0, RDPConstants.KBD_FLAGS_EXTENDED);
				Kernel.UIService.Sleep(250);
				View.SendKeyCombination(30U, 29U, 0, 0);
			}

			// TypeOut and the default case type the same text; FocusTaskbar adds a tab and a space
			// before the carriage return.
			switch (OptionManager.Options.RDPLogOffMacroType)
			{
				case RDPLogOffMacroType.TypeOut:
					View.SendText("logoff\r");
					break;
				case RDPLogOffMacroType.FocusTaskbar:
					View.SendText("logoff\t \r");
					break;
				default:
					View.SendText("logoff\r");
					break;
			}

			// Waits briefly after typing, then sends one final key.
			Kernel.UIService.Sleep(100);
			View.SendKey(28U, 0);
		}

		/// <summary>
		/// Handles only notifications from this view for the key path registered in Setup. Changes
		/// during a live resize are skipped because View_DidEndLiveResize handles them when the
		/// drag ends. Everything else goes to the base class.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if ((string) keyPath == NSFileAttribute.Resource)
			{
				if (observed == View)
				{
					if (!View.InLiveResize)
					{
						// Smart resolution asks the server for a new resolution through a
						// debounced reconnect; smart sizing only rescales locally.
						if (View.SmartResolution)
						{
							QueueSmartReconnect();
						}
						else if (View.SmartSizing)
						{
							View.SmartResize();
						}

						View.UpdateTrackingArea();
					}

					return;
				}
			}

			base.ObserveValue(keyPath, observed, change, context);
		}

		/// <summary>
		/// Stores the open mode so DoReconnect can repeat Setup. Full-screen sessions, whether set
		/// on the connection or in the open mode, disable the initial smart reconnect that the
		/// first resize would otherwise queue.
		/// </summary>
		public override bool Setup(global::Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode openConnectionMode)
		{
			this.openConnectionMode = openConnectionMode;
			var result = View.Setup(connection, openConnectionMode, View_OnUnexpectedTermination, View_OnError);

			// Must be matched by RemoveObserver in ReleaseView.
			View.AddObserver(this, NSFileAttribute.Resource, NSKeyValueObservingOptions.New, IntPtr.Zero);
			View.DidEndLiveResize += View_DidEndLiveResize;

			if (connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen)
			{
				View.FullScreen = true;
				View.DisableInitialSmartReconnect = true;
			}

			return result;
		}

		/// <summary>
		/// The body runs once, guarded by isTerminated, but base.Terminate is called on every call.
		/// isTerminating is set before the timers stop so callbacks already under way see it.
		/// </summary>
		public override void Terminate()
		{
			if (!isTerminated)
			{
				isTerminating = true;

				if (autoCloseTimer != null)
				{
					autoCloseTimer.Stop();
					autoCloseTimer.Elapsed -= AutoCloseTimer_Elapsed;
				}

				if (smartReconnectTimer != null)
				{
					smartReconnectTimer.Stop();
					smartReconnectTimer.Elapsed -= SmartReconnectTimer_Elapsed;
				}

				if (reconnectionAttemptsResetTimer != null)
				{
					reconnectionAttemptsResetTimer.Stop();
					reconnectionAttemptsResetTimer.Elapsed -= ReconnectionAttemptsResetTimer_Elapsed;
				}

				ReleaseView();

				isTerminated = true;
			}

			base.Terminate();
		}

		/// <summary>
		/// Terminates only when the base class agrees to release.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			Terminate();
			return true;
		}

		protected override void DoFocusContent()
		{
			base.DoFocusContent();

			// Gives keyboard focus to the RDP view so typed keys reach the session.
			if (View?.Window != null)
				View.Window.MakeFirstResponder(View);
		}

		/// <summary>
		/// Objective-C selector used by Cocoa menu targets; it forwards to the .NET handler
		/// overload below.
		/// </summary>
		[Export("mnuSendCtrlAltDelete_Click:")]
		private void mnuSendCtrlAltDelete_Click(NSObject sender)
		{
			mnuSendCtrlAltDelete_Click(sender, EventArgs.Empty);
		}

		private void mnuSendCtrlAltDelete_Click(object sender, EventArgs e)
		{
			View.SendCtrlAltDelete();
		}

		[Export("mnuSendRemoteSessionActionAppBar_Click:")]
		private void mnuSendRemoteSessionActionAppBar_Click(NSObject sender)
		{
			mnuSendRemoteSessionActionAppBar_Click(sender, EventArgs.Empty);
		}

		private void mnuSendRemoteSessionActionAppBar_Click(object sender, EventArgs e)
		{
			View.SendRemoteSessionActionAppBar();
		}

		[Export("mnuSendRemoteSessionActionAppSwitch_Click:")]
		private void mnuSendRemoteSessionActionAppSwitch_Click(NSObject sender)
		{
			mnuSendRemoteSessionActionAppSwitch_Click(sender, EventArgs.Empty);
		}

		private void mnuSendRemoteSessionActionAppSwitch_Click(object sender, EventArgs e)
		{
			View.SendRemoteSessionActionAppSwitch();
		}

		[Export("mnuSendRemoteSessionActionCharms_Click:")]
		private void mnuSendRemoteSessionActionCharms_Click(NSObject sender)
		{
			mnuSendRemoteSessionActionCharms_Click(sender, EventArgs.Empty);
		}

		private void mnuSendRemoteSessionActionCharms_Click(object sender, EventArgs e)
		{
			View.SendRemoteSessionActionCharms();
		}

		[Export("mnuSendRemoteSessionActionStartScreen_Click:")]
		private void mnuSendRemoteSessionActionStartScreen_Click(NSObject sender)
		{
			mnuSendRemoteSessionActionStartScreen_Click(sender, EventArgs.Empty);
		}

		private void mnuSendRemoteSessionActionStartScreen_Click(object sender, EventArgs e)
		{
			View.SendRemoteSessionActionStartScreen();
		}

		[Export("mnuViewOnly_Click:")]
		private void mnuViewOnly_Click(NSObject sender)
		{
			mnuViewOnly_Click(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Toggles from the view's current read-only state rather than from isViewOnly, then
		/// refreshes the check mark and icon.
		/// </summary>
		private void mnuViewOnly_Click(object sender, EventArgs e)
		{
			isViewOnly = !View.IsReadOnly;
			View.IsReadOnly = isViewOnly;
			SetControlStates();
		}

		/// <summary>
		/// Runs on a timer thread, so the view call is handed to Kernel.UIService.Invoke; a failure
		/// is logged at debug level.
		/// </summary>
		private void SmartReconnect()
		{
			try
			{
				Kernel.UIService.Invoke(() => { View.SmartReconnect(); });
			}
			catch (Exception e)
			{
				Kernel.UIService.Invoke(() =>
				{
					LogManager.LogDebug(e);
				});
			}
		}

		/// <summary>
		/// While a reconnect is in progress a black frame is returned. Otherwise the session image
		/// is scaled down to fit and centred in a recorder-sized bitmap. For example, an 800x600
		/// session in a 1280x720 recorder stays 800x600 and is drawn at (240, 60).
		/// </summary>
		public Client.ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
		{
			if (View.SmartReconnecting || View.Reconnecting)
			{
				return new Client.ThumbnailInfo(this, RecorderManager.InsertBlackScreen());
			}

			using (var session = CreateSessionBitmapContext())
			using (var image = session.ToImage())
			{
				var recordingSize = new CGSize(recorderWidth, recorderHeight);
				var actualSize = new CGSize(image.Width, image.Height);
				var newsize = ScaleToFit(actualSize, recordingSize);

				var x = System.Convert.ToInt16((double) ((recorderWidth - newsize.Width) / 2));
				var y = System.Convert.ToInt16((double) ((recorderHeight - newsize.Height) / 2));

				var rect = new CGRect(x, y, newsize.Width, newsize.Height);

				// 4 bytes per pixel, matching the session buffer layout; the new context goes to
				// ThumbnailInfo and is not disposed here.
				var bitmap = new CGBitmapContext(IntPtr.Zero, recorderWidth,
					recorderHeight, 8, recorderWidth * 4,
					session.ColorSpace, CGBitmapFlags.NoneSkipFirst | CGBitmapFlags.ByteOrder32Little);

				bitmap.DrawImage(rect, image);

				return new Client.ThumbnailInfo(this, bitmap);
			}
		}

		private static RenderingEngine GetRenderingEngine(Connection connection)
		{
			// A per-connection Mac setting of Default falls back to the global RDP rendering
			// option.
			return (connection.RDP.RenderingEngineMac == RenderingEngine.Default)
				? OptionManager.Options.RDPRenderingEngine
				: connection.RDP.RenderingEngineMac;
		}

		private void SmartReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stopped first so it fires once per queued request even though System.Timers timers
			// repeat by default.
			smartReconnectTimer.Stop();

			try
			{
				SmartReconnect();
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}
		}

		/// <summary>
		/// Wraps the view's frame buffer in place, 8 bits per channel and 4 bytes per pixel with
		/// the first byte ignored, so the caller must dispose the context before the buffer goes
		/// away.
		/// </summary>
		private CGBitmapContext CreateSessionBitmapContext()
		{
			var buffer = View.GetBuffer();
			var size = View.GetSessionSize();

			using (var colorSpace = CGColorSpace.CreateDeviceRGB())
			{
				return new CGBitmapContext(
					buffer.Handle, (nint) size.Width, (nint) size.Height, 8, (nint) size.Width * 4,
					colorSpace, CGBitmapFlags.NoneSkipFirst | CGBitmapFlags.ByteOrder32Little);
			}
		}

		/// <summary>
		/// When connected, the connection's setting decides: True always logs off, Default logs off
		/// only if the global option says so, and False disconnects. When not connected, the
		/// session is just closed. Recording stops in every case.
		/// </summary>
		private void DisconnectSession()
		{
			if (Connected)
			{
				if ((OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default)
					|| Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
				{
					LogOffManager.LogOffConnection(Connection, true);
				}
				else
				{
					View.Disconnecting();
				}
			}
			else
			{
				View.CloseSession();
			}

			RecorderManager.StopRecording(this);
		}

		/// <summary>
		/// Recording starts only on a fresh connect, not after a reconnect or smart reconnect, and
		/// the tab closes if recording cannot start.
		/// </summary>
		private void View_OnDidConnect()
		{
			if (EmbeddedContainer != null)
			{
				View.Text = NSString.Empty;
				View.ShowProgressIndicator = false;
				EmbeddedContainer.IsProcessing = false;
			}

			if (!View.SmartReconnecting && !View.Reconnecting)
				if (!RecorderManager.StartRecording(this))
					Close();

			// Re-arms View_OnUnexpectedTermination for this new session.
			isDisconnected = false;
		}

		/// <summary>
		/// UI changes run through Kernel.UIService.Invoke; an empty message shows the generic
		/// disconnected text, otherwise the message and details are shown and the details are
		/// logged.
		/// </summary>
		private void View_OnDidDisconnect(string errorMessage, string errorDetails)
		{
			Kernel.UIService.Invoke(() =>
			{
				if (View != null)
				{
					View.ShowProgressIndicator = false;

					if (string.IsNullOrEmpty(errorMessage))
					{
						View.Text = MsgResources.Disconnected.ToNSString();
					}
					else
					{
						View.Text = $"{errorMessage} ({errorDetails})".ToNSString();
						LogManager.LogError(errorDetails);
					}
				}

				if (EmbeddedContainer != null)
					EmbeddedContainer.IsProcessing = false;

				if (autoCloseTimer != null)
					if (OptionManager.Options.AutoCloseTabOnDisconnect)
						autoCloseTimer.Enabled = true;
			});

			RecorderManager.StopRecording(this);
		}

		/// <summary>
		/// Reconnects only when the caller allows it and the connection has auto-reconnection on;
		/// otherwise the disconnection becomes final and auto-close is armed if the option is set.
		/// </summary>
		private void HandleDisconnection(bool canReconnect)
		{
			if (canReconnect && Connection.AutoReconnection)
			{
				LogManager.LogInfo("RDP client disconnected. Will attempt to reconnect. Remaining retries = " +
				                      remainingReconnectionAttempts);
				DoReconnect(false);
				return;
			}

			isDisconnected = true;

			if (autoCloseTimer != null)
				if (OptionManager.Options.AutoCloseTabOnDisconnect)
					autoCloseTimer.Enabled = true;
		}

		/// <summary>
		/// Removes every subscription made in LoadView and Setup before releasing the view.
		/// </summary>
		private void ReleaseView()
		{
			View.RemoveObserver(this, NSFileAttribute.Resource, IntPtr.Zero);
			View.DidEndLiveResize -= View_DidEndLiveResize;
			View.OnWillConnect -= View_OnWillConnect;
			View.OnDidConnect -= View_OnDidConnect;
			View.OnDidDisconnect -= View_OnDidDisconnect;
			View.Release();
		}

		/// <summary>
		/// Ignored during or after Terminate. The attempt budget is spent on every error, but codes
		/// 1, 2, 11, 12 and 5 block reconnection even when attempts remain.
		/// </summary>
		private void View_OnError(int errorCode)
		{
			if (isTerminating || isTerminated)
				return;

			Kernel.UIService.Invoke(() =>
			{
				// Post-decrement: with 1 attempt left, this yields true and leaves 0; the next
				// error yields false and leaves -1.
				var canReconnect = (remainingReconnectionAttempts-- > 0);

				if (View != null)
				{
					switch (errorCode)
					{
						case 464367618:
							View.Text = MsgResources.TheRDPClientTerminatedUnexpectedly.ToNSString();
							break;
						case 1:
						case 2:
						case 11:
						case 12:
							View.Text = MsgResources.Disconnected.ToNSString();
							canReconnect = false;
							break;
						case 5:
							var error = View.GetErrorDescription(errorCode);
							View.Text = error.ToNSString();
							LogManager.LogSilentError(error);
							canReconnect = false;
							break;
						default:
							error = View.GetErrorDescription(errorCode);
							View.Text = error.ToNSString();
							LogManager.LogSilentError(error);
							break;
					}
				}

				HandleDisconnection(canReconnect);
			});
		}

		/// <summary>
		/// Ignored after Terminate or once a disconnection is final; otherwise it spends one
		/// attempt like View_OnError.
		/// </summary>
		private void View_OnUnexpectedTermination()
		{
			if (isTerminating || isTerminated)
				return;

			if (isDisconnected)
				return;

			Kernel.UIService.Invoke(() => { HandleDisconnection(remainingReconnectionAttempts-- > 0); });
		}

		/// <summary>
		/// Sends an agent logoff jump message only on the enterprise edition and only when the
		/// unnamed channel is open.
		/// </summary>
		public void LogOff()
		{
			if (!RegistrationManager.IsEnterpriseEdition || !IsChannelOpened(""))
				return;

			LogManager.LogDebug($"{nameof(EmbeddedFreeRDPAPIViewController)}.{nameof(IsAgentLogOffAvailable)} ");

			var jumpMessage = new JumpMessage {Type = JumpMessageType.AgentLogoff};
			JumpManager.SendJumpMessage(JumpClient, jumpMessage);
		}

		/// <summary>
		/// The target connection is passed in, but the timeout and wait-dialog flag come from this
		/// tab's own connection.
		/// </summary>
		public void Jump(Connection connection)
		{
			if (connection == null)
				return;

			JumpManager.SendJumpMessage(JumpClient, connection, null, Connection.MetaInformation.AgentConnectionTimeOut, Connection.MetaInformation.JumpShowWaitDialog);
		}

		/// <summary>
		/// Like Jump, but always shows the wait dialog.
		/// </summary>
		public void SendMessage(Connection connection)
		{
			if (JumpClient == null)
				return;

			JumpManager.SendJumpMessage(JumpClient, connection, null, Connection.MetaInformation.AgentConnectionTimeOut, true);
		}

		public void SendMessage(JumpMessage message)
		{
			if (JumpClient == null)
				return;

			JumpManager.SendJumpMessage(JumpClient, message);
		}

		/// <summary>
		/// Sends only when the named channel is open; otherwise it silently does nothing.
		/// </summary>
		public void SendMessage(string channelName, Guid jumpID, JumpMessageType messageType)
		{
			if (JumpClient == null)
				return;

			if (IsChannelOpened(channelName))
			{
				var message = new JumpMessage
				{
					Type = messageType,
					JumpID = jumpID
				};
				JumpManager.SendJumpMessage(JumpClient, message);
			}
		}

		/// <summary>
		/// All six commands share one rule: shown and enabled when the connection manager is ready
		/// and a connection is current. The view-only item also swaps its icons to reflect the
		/// toggle state.
		/// </summary>
		public override void SetControlStates(global::Daldevel.RemoteDesktopManager.Business.Connection currentConnection)
		{
			sendCtrlAltDeleteMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			sendCtrlAltDeleteMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			sendCharmsMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			sendCharmsMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			sendAppBarMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			sendAppBarMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			sendStartScreenMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			sendStartScreenMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			sendAppSwitchMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			sendAppSwitchMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			viewOnlyMenuItem.Visible = ConnectionManager.IsReady && currentConnection != null;
			viewOnlyMenuItem.Enabled = ConnectionManager.IsReady && currentConnection != null;
			viewOnlyMenuItem.Checked = isViewOnly;

			if (isViewOnly)
			{
				viewOnlyMenuItem.RibbonSmallImage = ImageResources.RibbonViewOnlyDisableSmall;
				viewOnlyMenuItem.RibbonLargeImage = ImageResources.RibbonViewOnlyDisableLarge;
			}
			else
			{
				viewOnlyMenuItem.RibbonSmallImage = ImageResources.RibbonViewOnlySmall;
				viewOnlyMenuItem.RibbonLargeImage = ImageResources.RibbonViewOnlyLarge;
			}
		}

		public CGSize RecordingSize(CGSize recorderSize)
		{
			var view = View.GetSessionSize();
			return ScaleToFit(view, recorderSize);
		}

		/// <summary>
		/// Scales both sides by one ratio so the aspect ratio is kept; results are truncated to
		/// whole pixels.
		/// </summary>
		private CGSize ScaleToFit(CGSize size, CGSize maxSize)
		{
			var aspectRatio = GetScaleRatio(size, maxSize);

			var width = (int) (size.Width * aspectRatio);
			var height = (int) (size.Height * aspectRatio);

			return new CGSize(width, height);
		}

		/// <summary>
		/// Uses the tighter of the two axis ratios and never enlarges. For 1920x1080 into 1280x720
		/// the ratio is about 0.667; for 800x600 into 1280x720 it would be 1.2, clamped to 1.
		/// </summary>
		private double GetScaleRatio(CGSize size, CGSize maxSize)
		{
			var aspectRatio = Math.Min(maxSize.Width / size.Width, maxSize.Height / size.Height);

			if (aspectRatio > 1)
				aspectRatio = 1;
	
			return aspectRatio;
		}

		public override void Reconnect()
		{
			base.Reconnect();
			DoReconnect(false);
		}

		/// <summary>
		/// With fullSetup the view is set up again and connects only if Setup succeeds; otherwise
		/// the existing view reconnects its own session.
		/// </summary>
		private void DoReconnect(bool fullSetup)
		{
			Visible = true;

			if (fullSetup)
			{
				if (Setup(Connection, openConnectionMode))
				{
					Connect();
				}
			}
			else
			{
				View.Reconnect();
			}
		}

		/// <summary>
		/// Pinned tabs are handed to NotifyPinnedClose instead of being closed.
		/// </summary>
		private void AutoCloseTimer_Elapsed(object sender, EventArgs e)
		{
			if (Connection.PinEmbeddedMode == DefaultBoolean.True)
			{
				NotifyPinnedClose();
				return;
			}

			CloseConnection();
		}

		private void CloseConnection()
		{
			// Disabled first so the repeating timer does not queue more closes.
			autoCloseTimer.Enabled = false;

			if (ConnectionResult != null)
			{
				// ConnectionResult is checked again on the main thread because it may be cleared
				// before the queued block runs.
				var noBackgroundThread = new NSObject();
				noBackgroundThread.InvokeOnMainThread(() =>
				{
					if (ConnectionResult != null)
						((ConnectionResult) ConnectionResult).Close();
				});
			}
		}

		private void ReconnectionAttemptsResetTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			remainingReconnectionAttempts = Connection?.RDP.AutoReconnectionAttempts ?? 5;
		}

		/// <summary>
		/// Ignores views under 300 points in either dimension and does nothing when the initial
		/// smart reconnect is disabled. During a full-screen toggle it only sets a flag on the
		/// view. Otherwise it restarts the 500 ms timer, so several resizes within 500 ms lead to a
		/// single reconnect.
		/// </summary>
		private void QueueSmartReconnect()
		{
			if (View == null)
				return;

			if (View.Frame.Width < 300 || View.Frame.Height < 300)
				return;

			if (View.SmartResolution)
			{
				if (!View.DisableInitialSmartReconnect)
				{
					if (View.IsTogglingFullscreen)
					{
						View.ShouldSmartReconnectAfterFullScreenToggle = true;
						return;
					}

					smartReconnectTimer.Stop();
					smartReconnectTimer.Start();
				}
			}
		}

		/// <summary>
		/// Same resize handling as ObserveValue, but only while the view is connected.
		/// </summary>
		private void View_DidEndLiveResize()
		{
			if (View.Connected)
			{
				if (View.SmartResolution)
				{
					QueueSmartReconnect();
				}
				else if (View.SmartSizing)
				{
					View.SmartResize();
				}

				View.UpdateTrackingArea();
			}
		}

		private void View_OnWillConnect()
		{
			if (EmbeddedContainer != null)
			{
				// Shows the bare host when the data source hides RDP ports, otherwise the full
				// URL.
				var host = ConnectionManager.DataSourceSettings.HidePortInRDP ? Connection.Host : Connection.Url;

				View.Text = (string.Format(MsgResources.ConnectingToX, host) + "...").ToNSString();
				View.ShowProgressIndicator = true;
				EmbeddedContainer.IsProcessing = true;
			}
		}
	}
}
