/*
 * Embeds an RDP session. Setup creates an RDPControl and wires its channel data and error events,
 * and OnConnect and OnConnectCompleted connect it, start recording and adjust the resolution. The
 * control can be detached and reattached to another host. Three timers drive reconnection: a 500
 * ms resize debounce that either smart-reconnects or adjusts dynamic resolution, a 500 ms
 * auto-reconnect retry, and a 60 s reset of the control's attempt count. DealWithError handles the
 * control's error codes and uses the status, disconnecting and userInitiatedDisconnect flags to
 * ignore errors raised before the first connect or by deliberate disconnects.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;

using Daldevel.NativeSessions;
using Daldevel.Rdp.Native;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Extensions;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Client.Enums;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls.Sessions;
using Client.Views.DetailViews;

using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded
{
    public class EmbeddedRDPView : BaseEmbeddedView, IRecordingView, IJumpView, IJumpClient
    {
        public IJumpClient JumpClient { get; }
        /// <summary>
        /// Ticks every 500 ms while auto-reconnect is retrying; each tick stops it, and only a
        /// failed retry restarts it.
        /// </summary>
        private readonly System.Timers.Timer autoReconnectTimer;
        /// <summary>
        /// Started together with auto-reconnect; when it elapses it resets the control's reconnect
        /// attempt count.
        /// </summary>
        private readonly System.Timers.Timer reconnectAttemptCountResetTimer;
        /// <summary>
        /// Resize debounce: Resize restarts it, so OnResizeTimer runs once 500 ms pass without a
        /// new resize.
        /// </summary>
        private readonly System.Timers.Timer smartReconnectTimer;
        private RDPControl control = null;
        /// <summary>
        /// Set by Disconnect and cleared by OnConnect; while it is set, DealWithError ignores error
        /// codes.
        /// </summary>
        private bool disconnecting = false;
        /// <summary>
        /// Set when the control reports one of the codes handled as a remote disconnect, so later
        /// errors from that session are ignored until OnConnect clears it.
        /// </summary>
        private bool userInitiatedDisconnect = false;
        /// <summary>
        /// Stops CloseClient from re-entering itself while it pumps UI events during a log off.
        /// </summary>
        private bool isDisconnectingClient = false;
        /// <summary>
        /// Result of control.Connect: -1 until the first attempt, 0 on success, and any other value
        /// on failure.
        /// </summary>
        private int status = -1;

        public EmbeddedRDPView(EmbeddedConnectionResult result) : base(result)
        {
            this.JumpClient = this;
            this.smartReconnectTimer = new System.Timers.Timer { Interval = 500, Enabled = false };
            this.smartReconnectTimer.Elapsed += this.OnResizeTimer;
            this.autoReconnectTimer = new System.Timers.Timer()
            { Interval = 500, Enabled = false };
            this.autoReconnectTimer.Elapsed += this.AutoReconnectTimerElapsed;
            this.reconnectAttemptCountResetTimer = new System.Timers.Timer { Interval = 60000, Enabled = false };
            this.reconnectAttemptCountResetTimer.Elapsed += this.ReconnectAttemptCountResetTimerElapsed;
        }

        #region Properties

        public override bool CanLiveDisplay => true;

        public override bool CanTypeClipboard => true;

        public override bool Connected => this.control?.IsConnected ?? false;

        public ErrorCodeReceived ErrorCodeReceived { get; set; }

        public override bool IsRDP => true;

        public bool Reconnecting { get; set; }

        public bool SmartResolution
        {
            get => this.control.SmartReconnectActivated;
            private set => this.control.SmartReconnectActivated = value;
        }

        public bool SmartSizing
        {
            get => this.control.SmartSizingActivated;
            private set => this.control.SmartSizingActivated = value;
        }

        protected override bool UseAsyncConnect => true;

        /// <summary>
        /// Lets Resize trigger a smart reconnect. It is false between OnConnect and
        /// OnConnectCompleted and while the view is detached.
        /// </summary>
        private bool CanSmartReconnect { get; set; }

        #endregion

        /// <summary>
        /// Reattaches the control that Detach returned: restores the view's display style, sizes
        /// the control to the current allocation and allows smart reconnect again.
        /// </summary>
        public override void Attach()
        {
            this.control.SessionView.SwitchDisplayStyle(this.DisplayStyle);
            this.control.ResetSessionViewSize();
            this.control.SizeAllocate(new Rectangle(0, 0, this.Allocation.Width, this.Allocation.Height));
            this.Add(this.control);
            this.IsDetached = false;

            this.CanSmartReconnect = true;

            // When the control's check against the new allocation passes, the resize handler runs
            // at once instead of waiting for a Resize.
            if (this.control.SmartReconnectActivated && this.control.CheckForSmartReconnect(this.Allocation))
            {
                this.OnResizeTimer(this, new EventArgs() as ElapsedEventArgs);
            }
        }

        public override MenuItem[] GetSpecialCommands()
        {
            return new[]
            {
                new MenuItem(UIResources.mnuSendCtrlAltDelete){
                    Name = "CtrlAltDel"
                }
            };
        }
        
        public override void ExecuteSpecialCommand(string name)
        {
            if (name == "CtrlAltDel")
            {
                this.SendCtrlAltDel();
            }
        }

        public override Widget Detach()
        {
            // Smart reconnect is turned off before the control leaves this view, so the size
            // changes caused by removing it do not reconnect.
            this.CanSmartReconnect = false;

            this.control.SessionView.SetSize(-1, -1);
            this.control.SessionView.SwitchDisplayStyle(DisplayStyle.Scale);
            this.Remove(this.control);
            this.IsDetachRequested = false;
            this.IsDetached = true;

            return this.control;
        }

        public override void Disconnect()
        {
            // Set before any teardown, so the error codes the disconnect produces are not
            // reported.
            this.disconnecting = true;

            base.Disconnect();

            // CloseClient runs while the control is still connected, so the optional log off can
            // reach the remote session before the control disconnects.
            this.CloseClient();
            this.control?.Disconnect();
            RecorderManager.StopRecording(this);
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            this.control.DispatchInput(inputs);
        }

        public override void FocusContent()
        {
            this.control.GrabFocus();
        }

        public override ThumbnailInfo GetThumbnail(int width, int height)
        {
            // A detached or detaching view returns a placeholder thumbnail instead of rendering
            // the control.
            if (IsDetached || IsDetachRequested)
                return new ThumbnailInfo(this, true);
            var pb = this.control.GetThumbnail(width, height);
            return new ThumbnailInfo(this, pb);
        }

        public bool IsAgentLogOffAvailable { get; }

        public void Jump(Connection connection)
        {
            JumpManager.SendJumpMessage(this, connection, null, this.Connection.MetaInformation.AgentConnectionTimeOut,
                this.Connection.MetaInformation.JumpShowWaitDialog);
        }

        public void LogOff()
        {
            // The log off message is sent only over a jump channel that is already open; otherwise
            // nothing happens.
            if (!JumpManager.IsChannelOpened(this, null))
                return;

            LogManager.LogDebug("RDMAgent LogOff");

            JumpMessage message = new JumpMessage { Type = JumpMessageType.LogOff };
            JumpManager.SendJumpMessage(this, message);
        }

        public override void LogOffMacro()
        {
            this.control.LogOffMacro();
        }

        public void SendMessage(JumpMessage message)
        {
            JumpManager.SendJumpMessage(this, message);
        }

        public void SendMessage(Connection connection)
        {
            JumpManager.SendJumpMessage(this, connection, null, this.Connection.MetaInformation.AgentConnectionTimeOut, true);
        }

        public void SendMessage(string channelName, Guid jumpID, JumpMessageType messageType)
        {
            if (!JumpManager.IsChannelOpened(this, channelName))
                return;

            JumpMessage message = new JumpMessage { Type = messageType, JumpID = jumpID };

            JumpManager.SendJumpMessage(this, message);

            // A ConnectionStopped message also closes this view after it is sent.
            if (message.Type == JumpMessageType.ConnectionStopped)
                this.LateClose();
        }

        public void SendCtrlAltDel()
        {
            this.control.SendCtrlAltDelete();
        }

        public override void Reconnect()
        {
            // A call made while a reconnect is running returns at once. The flag is cleared in
            // finally even when reconnecting throws, which logs the error, reports it and closes
            // the view.
            if (this.Reconnecting)
            {
                return;
            }

            try
            {
                this.Reconnecting = true;

                // During a smart reconnect or an auto reconnect, the remote session is not closed,
                // and so not logged off, before reconnecting.
                if (!(this.control.SmartReconnecting || this.control.AttemptingToReconnect))
                {
                    this.CloseClient();
                }

                base.Reconnect();
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                UIManager.ShowErrorMessage(MsgResources.UnableToReconnect);
                this.Close();
            }
            finally
            {
                this.Reconnecting = false;
            }
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            // Every Setup call creates a new control. Its channel data goes to JumpManager and its
            // error codes go to DealWithError.
            this.control = new RDPControl();
            this.control.ChannelDataReceived = (channel, message) =>
            {
                JumpManager.OnJumpMessageReceived(this, channel, message);
            };
            control.ErrorCodeReceived += DealWithError;
            bool result = this.control.Setup(connection, mode);
            this.DisplayStyle = this.control.DisplayStyle;
            return result;
        }

        /// <summary>
        /// At most one of the two smart flags ends up true. ActualSize shows scrollbars, both smart
        /// modes scale the view, and only SmartResolution re-arms the resize timer; for example,
        /// switching from SmartResolution to SmartSizing leaves the timer stopped.
        /// </summary>
        public void ChangeDisplayMode(RDPScreenSizingMode screenSizingMode)
        {
            this.SmartResolution = screenSizingMode == RDPScreenSizingMode.SmartResolution;
            this.SmartSizing = screenSizingMode == RDPScreenSizingMode.SmartSizing;
            this.smartReconnectTimer.Enabled = false;

            if (screenSizingMode == RDPScreenSizingMode.ActualSize)
            {
                this.control.SessionView.SwitchDisplayStyle(DisplayStyle.Scrollbar);
            }
            else if (
                screenSizingMode == RDPScreenSizingMode.SmartSizing ||
                screenSizingMode == RDPScreenSizingMode.SmartResolution)
            {
                this.control.SessionView.SwitchDisplayStyle(DisplayStyle.Scale);

                if (screenSizingMode == RDPScreenSizingMode.SmartResolution)
                {
                    this.smartReconnectTimer.Enabled = true;
                }
            }

            this.control.ResetSessionViewSize();
        }

        protected override void OnConnect()
        {
            this.userInitiatedDisconnect = false;
            this.disconnecting = false;
            this.status = this.control.Connect();
            this.CanSmartReconnect = false;

            // A nonzero status shows an error on the UI thread, and OnConnectCompleted later
            // returns false for the same status.
            if (this.status != 0)
            {
                ThreadManager.Invoke(() =>
               {
                   UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, this.Connection.Name));
               });
            }
        }

        protected override bool OnConnectCompleted()
        {
            // Recording starts only on a fresh connect, not on a smart reconnect or a Reconnect
            // call. If recording cannot start, the view closes and the connect counts as failed.
            if (!(this.control.SmartReconnecting || this.Reconnecting))
            {
                if (!RecorderManager.StartRecording(this))
                {
                    EmbeddedViewManager.Close(this);
                    return false;
                }
            }

            if (this.status != 0)
            {
                return false;
            }

            this.CanSmartReconnect = true;

            this.control.PerformAfterConnect();
            this.CanSmartReconnect = false;
            this.CanSmartReconnect = true;

            this.FocusContent();

            // If the first dynamic resolution adjustment fails, it is retried every 3 seconds. The
            // callback stops the retries by returning false after 5 retries, on disconnect, or on
            // the first success. For example, failures at 3, 6 and 9 s followed by success at 12 s
            // make four retries.
            if (this.control.DynamicResolution && !this.control.AdjustDynamicResolution(((Widget)this.control.SessionView.Renderer).Allocation))
            {
                int attempts = 0;

                GLib.Timeout.AddSeconds(3, () =>
                {
                    if (attempts == 5 || !this.Connected)
                        return false;

                    attempts++;

                    return !control.AdjustDynamicResolution(((Widget)this.control.SessionView.Renderer).Allocation);
                });
            }

            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();

            // The control is added to the view only when the view is first shown.
            this.Add(this.control);
            this.ShowAll();
        }

        protected override void Resize(Rectangle newSize)
        {
            base.Resize(newSize);

            //restrict smart reconnection when we are the one resizing the view, alway do it when we have dynamic resolution
            if ((this.Connected && this.control.SmartReconnectActivated && this.CanSmartReconnect) || this.control.DynamicResolution)
            {
                // Disabling and then re-enabling restarts the 500 ms countdown, so a burst of
                // resizes produces a single OnResizeTimer call.
                this.smartReconnectTimer.Enabled = false;
                this.smartReconnectTimer.Enabled = true;
            }
        }

        private void AutoReconnectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so the next tick cannot run while this Reconnect is still in progress.
            this.autoReconnectTimer.Stop();

            if (this.control.AutoReconnectionAttemps > 0)
            {
                this.Reconnect();

                // A failed attempt re-arms the timer for another try in 500 ms. Success resets the
                // attempt count and clears the reconnecting state.
                if (this.status != 0)
                {
                    this.autoReconnectTimer.Start();
                }
                else
                {
                    this.control.ResetReconnectAttemps();
                    this.control.AttemptingToReconnect = false;
                }
            }
        }

        private void CloseClient()
        {
            try
            {
                if (!this.Connected || this.isDisconnectingClient)
                {
                    return;
                }

                // Logs off when the connection's setting is True, or when it is Default and the
                // global option is on; False never logs off.
                if ((this.Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default &&
                     OptionManager.Options.RDPLogOffWhenDisconnecting) ||
                    this.Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                {
                    this.isDisconnectingClient = true;

                    LogOffManager.LogOffConnection(this.Connection, true, this);

                    DateTime start = DateTime.Now;

                    // Pumps UI events while waiting for the session to drop, for at most one
                    // minute from the start of the log off.
                    while (this.control.IsConnected &&
                        (((TimeSpan)(start - DateTime.Now)).Duration() <= TimeSpan.FromMinutes(1)))
                    {
                        ApplicationManager.DoEvents();
                    }
                }
            }
            catch (AccessViolationException)
            {
            }
            catch (InvalidComObjectException)
            {
            }
            catch (COMException)
            {
            }
            finally
            {
                // Cleared even when one of the COM or access violation exceptions above is
                // swallowed, so later calls can close the client again.
                this.isDisconnectingClient = false;
            }
        }

        private void DealWithError(int code)
        {
            // Errors are ignored before the first connect attempt and after a deliberate or
            // already handled disconnect.
            if (this.status == -1 || disconnecting || userInitiatedDisconnect)
            {
                return;
            }

            bool doAutoReconnect = false;

            //Get the description about the Error Code
            string errorMessage = NativeRdp.GetLastErrorString((uint)code);

            switch (code)
            {
                case 0x20006:
                case 0x1BADB002:
                    // With auto-reconnect enabled, these two codes start both timers and the
                    // method returns without disconnecting. Without it, the message is shown and
                    // the session is disconnected below.
                    if (this.control.AutoReconnectEnabled)
                    {
                        doAutoReconnect = true;

                        this.control.AttemptingToReconnect = true;
                        this.autoReconnectTimer.Start();
                        this.reconnectAttemptCountResetTimer.Start();
                    }
                    else
                    {
                        Kernel.UIService.ShowSilentErrorMessage(errorMessage);
                    }

                    break;
                case 0x1:
                case 0x2:
                case 0xb:
                case 0xc:
                    // These codes are handled as the remote side ending the session: a fixed
                    // message is shown and later errors are suppressed.
                    this.userInitiatedDisconnect = true;

                    Kernel.UIService.ShowSilentErrorMessage(MsgResources.DisconnectedFromRemoteHost);
                    break;
                default:
                    // Other codes are only logged silently, but they still disconnect the session
                    // and show the error inside the view.
                    LogManager.LogSilentError(errorMessage);
                    break;
            }

            if (doAutoReconnect)
            {
                return;
            }

            this.control.Disconnect();

            this.ShowEmbeddedError(errorMessage);

            if (OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                this.LateClose();
            }
        }

        private void OnResizeTimer(object sender, ElapsedEventArgs args)
        {
            // With smart reconnect on, the debounced resize triggers a reconnect at the new size.
            // SmartReconnecting stays true around Reconnect, so the client is not closed first and
            // recording is not restarted.
            if (this.control.SmartReconnectActivated)
            {
                this.smartReconnectTimer.Enabled = false;

                if (!this.control.SmartReconnecting)
                {
                    this.control.SmartReconnecting = true;

                    this.Reconnect();

                    this.control.SmartReconnecting = false;
                }
            }
            else
            {
                // Without smart reconnect, the resize is handled by fitting dynamic resolution to
                // the renderer's new allocation, without reconnecting.
                this.smartReconnectTimer.Enabled = false;
                this.control.AdjustDynamicResolution(((Widget)this.control.SessionView.Renderer).Allocation);
            }
        }

        private void ReconnectAttemptCountResetTimerElapsed(object sender, ElapsedEventArgs args)
        {
            this.control.ResetReconnectAttemps();
        }

        public void SendOnVirtualChannel(string channelName, string data)
        {
            control.SendOnVirtualChannel(channelName, data);
        }
    }
}
