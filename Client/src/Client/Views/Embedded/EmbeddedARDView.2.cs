/*
 * Embeds an ARD session control in a view, with a two-step connect. Setup creates the control and
 * copies its display style. Connect returns true at once; OnConnect calls the control's Connect
 * and stores the result in status, and OnConnectCompleted reads status before it finishes the
 * session, focuses it and starts recording. Attach and Detach move the control into and out of
 * this container and swap its display style. Disconnect stops the recording that the connect step
 * started.
 */
using System;
using Client.Classes;
using Client.Enums;
using Client.Views.Controls.Sessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded
{
    public class EmbeddedARDView : BaseEmbeddedView, Interfaces.IRecordingView
    {
        /// <summary>
        /// Created in Setup. Most members dereference it without a null check, so Setup must run
        /// before Attach, Connect handling, thumbnails or commands.
        /// </summary>
        private Client.Views.Controls.Sessions.ARDControl control;

        /// <summary>
        /// Holds the result of control.Connect(), where 0 means success. It starts at int.MaxValue,
        /// which is non-zero, so OnConnectCompleted reports failure if OnConnect has not stored a
        /// result.
        /// </summary>
        private int status = int.MaxValue;

        public EmbeddedARDView(EmbeddedConnectionResult result) : base(result)
        {
        }

        #region Override

        public override bool CanLiveDisplay => true;

        public override bool CanTypeClipboard => true;

        public override bool Connected => control?.IsConnected ?? false;

        protected override bool UseAsyncConnect => true;

        public override void Attach()
        {
            // Undoes Detach: restores this view's display style in place of Scale and sizes the
            // control to this view's allocation before it is added back.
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
            // Clears the session view's size and switches it to Scale so it fits whatever
            // container receives the returned widget; Attach reverses both.
            control.SessionView.SetSize(-1, -1);
            control.SessionView.SwitchDisplayStyle(DisplayStyle.Scale);
            
            Remove(control);

            IsDetachRequested = false;
            IsDetached = true;
            return control;
        }

        public override void Disconnect()
        {
            // The base class is disconnected before the control, and the recording is stopped
            // last.
            base.Disconnect();
            control.Disconnect();

            RecorderManager.StopRecording(this);
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            control.DispatchInput(inputs);

        }

        public override void ExecuteSpecialCommand(string name)
        {
            // Only "CurtainMode", the Name given to the item in GetSpecialCommands, is handled;
            // any other name does nothing.
            switch (name)
            {
                case "CurtainMode":
                    ToggleCurtainMode();
                    break;
            }
        }

        public override void FocusContent()
        {
            control.GrabFocus();
        }

        public override MenuItem[] GetSpecialCommands()
        {
            // The label comes from the current curtain flag: butUnlock while curtain mode is
            // enabled, lblLock otherwise.
            var miCurtainMode = new MenuItem()
            {
                Name = "CurtainMode",
                Label = control.CurtainModeEnabled
                    ? Daldevel.RemoteDesktopManager.Properties.UIResources.butUnlock
                    : Daldevel.RemoteDesktopManager.Properties.UIResources.lblLock
            };

            return new MenuItem[]
            {
                miCurtainMode
            };
        }

        public override ThumbnailInfo GetThumbnail(int width, int height)
        {
            // While the control is detached or a detach is pending, it is not rendered here, so a
            // flagged placeholder thumbnail is returned.
            if (IsDetached || IsDetachRequested)
                return new ThumbnailInfo(this, true);

            var pixbuf = control.GetThumbnail(width, height);
            return new ThumbnailInfo(this, pixbuf);
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            // Every call replaces the control with a new one.
            control = new Client.Views.Controls.Sessions.ARDControl();

            var result = control.Setup(connection);

            DisplayStyle = control.DisplayStyle;
            return result;
        }

        protected override void OnConnect()
        {
            // Non-zero means failure; the error text is passed through ThreadManager.Invoke
            // instead of being shown directly.
            status = control.Connect();

            if (status != 0)
            {
                ThreadManager.Invoke(() =>
                    UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToConnectToHostX, Connection.Name)));
            }
        }

        protected override bool OnConnectCompleted()
        {
            if (status != 0)
                return false;

            control.PerformAfterConnect();
            FocusContent();

            // If recording cannot start, the view is closed and the connect is reported as failed
            // even though the session itself succeeded.
            if (RecorderManager.StartRecording(this))
                return true;

            EmbeddedViewManager.Close(this);
            return false;
        }

        protected override void OnShown()
        {
            base.OnShown();
            Add(control);
            ShowAll();
        }

        protected override void CancelConnect()
        {
            control.Cancel();
        }

        #endregion

        #region Method

        /// <summary>
        /// Passes the current CurtainModeEnabled value. GetSpecialCommands builds its label from
        /// the same flag, so the action and the label stay paired.
        /// </summary>
        private void ToggleCurtainMode()
        {
            control.SetSessionVisibility(control.CurtainModeEnabled);
        }

        #endregion
    }
}
