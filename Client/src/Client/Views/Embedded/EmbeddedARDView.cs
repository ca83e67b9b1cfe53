/*
 * Hosts an ARDControl session inside an embedded view and adapts the base view's lifecycle to it.
 * Setup creates the control and copies its display style, so it must run before Attach, Detach or
 * any other member that uses control. OnConnect stores the control's result code in status.
 * OnConnectCompleted reads that code, finishes setup and starts recording. Detach and Attach move
 * the same control out of this container and back, and Attach restores the saved display style.
 */
using Client.Views.Controls.Sessions;
using Client.Enums;
using Gdk;
using Gtk;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager;
using NativeClient;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using Utils = Daldevel.RemoteDesktopManager.Utils;
using Client.Utils;

namespace Client.Views.Embedded
{
    public class EmbeddedARDView : BaseEmbeddedView, IRecordingView
    {
        ARDControl control;
        /// <summary>
        /// Starts at int.MaxValue, which is nonzero, so OnConnectCompleted reports failure until
        /// OnConnect has stored a real result code; 0 means success.
        /// </summary>
        int status = int.MaxValue;

        public EmbeddedARDView(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine, result)
        {
        }

        public override bool CanLiveDisplay => true;

        public override bool CanTypeClipboard => true;

        /// <summary>
        /// The null-conditional makes this read false before Setup has created the control.
        /// </summary>
        public override bool Connected => control?.IsConnected == true;

        protected override bool UseAsyncConnect => true;

        public override void Attach()
        {
            // Restores DisplayStyle, undoing the Scale style that Detach set while the control was
            // held elsewhere.
            control.SessionView.SwitchDisplayStyle(DisplayStyle);
            control.ResetSessionViewSize();
            control.SizeAllocate(new Rectangle(0, 0, Allocation.Width, Allocation.Height));
            Add(control);
            IsDetached = false;
        }

        public override bool Connect()
        {
            return true;
        }

        public override Widget Detach()
        {
            // Clearing the size request with -1,-1 and switching to Scale lets the control fit
            // whatever container takes it next; Attach reverses both.
            control.SessionView.SetSize(-1, -1);
            control.SessionView.SwitchDisplayStyle(DisplayStyle.Scale);
            Remove(control);
            IsDetachRequested = false;
            IsDetached = true;
            return control;
        }

        public override void Disconnect()
        {
            base.Disconnect();
            control.Disconnect();

            // Recording stops after the control has disconnected; it was started in
            // OnConnectCompleted.
            RecorderManager.StopRecording(this);
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            control.DispatchInput(inputs);
        }

        public override void ExecuteSpecialCommand(string name)
        {
            if (name == "CurtainMode")
                ToggleCurtainMode();
        }

        public override void FocusContent()
        {
            control.GrabFocus();
        }

        public override MenuItem[] GetSpecialCommands()
        {
            // The label shows the unlock text while curtain mode is on and the lock text
            // otherwise; the item name is the value ExecuteSpecialCommand matches.
            MenuItem toggleCurtainMode = new MenuItem
            {
                Name = "CurtainMode",
                Label = control.CurtainModeEnabled ? UIResources.butUnlock : UIResources.lblLock
            };

            return new[] { toggleCurtainMode };
        }

        public override ThumbnailInfo GetThumbnail(int width, int height)
        {
            // A detached or detaching view returns a placeholder thumbnail without touching the
            // control, since Detach has handed the control to another container.
            if (IsDetached || IsDetachRequested)
                return new ThumbnailInfo(this, true);

            var pixbuf = control.GetThumbnail(width, height);
            return new ThumbnailInfo(this, pixbuf);
        }

        public override bool Setup(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode mode)
        {
            control = new ARDControl();
            bool setupSucceeded = control.Setup(engine, connection);
            DisplayStyle = control.DisplayStyle;
            return setupSucceeded;
        }

        protected override void CancelConnect() => control.Cancel();

        protected override void OnConnect()
        {
            status = control.Connect();

            // Any nonzero result shows an error naming the connection; the message is raised
            // through ThreadManager.Invoke rather than directly from this method.
            if (status != 0)
                ThreadManager.Invoke(() =>
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, Connection.Name));
                }, disableIdle: false);
        }

        protected override bool OnConnectCompleted()
        {
            if (status != 0)
                return false;

            control.PerformAfterConnect();

            FocusContent();

            // If recording cannot start, the view is closed and the connect reports failure even
            // though the session itself is up.
            if (!RecorderManager.StartRecording(this))
            {
                EmbeddedViewManager.Close(this);
                return false;
            }
            else
            {
                return true;
            }
        }

        protected override void OnShown()
        {
            base.OnShown();
            // The control is added here on first show; Attach adds it again after Detach has
            // removed it.
            Add(control);
            ShowAll();
        }

        void ToggleCurtainMode()
        {
            // Reached only through the CurtainMode special command; it passes the control's
            // current curtain flag to SetSessionVisibility.
            control.SetSessionVisibility(control.CurtainModeEnabled);
        }
    }
}
