/*
 * Embeds a VNCControl as a session view. Setup creates the control and copies its display style.
 * Connect only returns true: the real connection happens in OnConnect, which stores the control's
 * status code, and OnConnectCompleted treats 0 as success. Detach and Attach move the control out
 * to another container and back, switching it to scaled display and then restoring the stored
 * style. Recording starts with the connection and stops on disconnect.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Enums;
using Client.Interfaces;
using Client.Views.Controls.Sessions;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using MenuItem = Gtk.MenuItem;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded
{
    public class EmbeddedVNCView : BaseEmbeddedView, IRecordingView
    {
        private VNCControl control;
        /// <summary>
        /// Starts at int.MaxValue so OnConnectCompleted reports failure unless OnConnect has stored
        /// 0.
        /// </summary>
        private int status = int.MaxValue;

        public EmbeddedVNCView(EmbeddedConnectionResult result) : base(result)
        {

        }

        public override bool CanLiveDisplay => true;

        public override bool CanTypeClipboard => true;

        /// <summary>
        /// False until Setup has created the control.
        /// </summary>
        public override bool Connected => control?.IsConnected ?? false;
        
        protected override bool UseAsyncConnect => true;

        public override void Attach()
        {
            // Restores the style saved in Setup, undoing the forced Scale style that Detach
            // applies.
            control.SessionView.SwitchDisplayStyle(this.DisplayStyle);
            control.ResetSessionViewSize();
            control.SizeAllocate(new Gdk.Rectangle(0, 0, this.Allocation.Width, this.Allocation.Height));
            this.Add(control);
            this.IsDetached = false;
        }

        public override bool Connect()
        {
            return true;
        }

        public override Widget Detach()
        {
            // Clears the session view's fixed size and switches to Scale so the control fits
            // whatever container it is handed to.
            control.SessionView.SetSize(-1, -1);
            control.SessionView.SwitchDisplayStyle(DisplayStyle.Scale);
            this.Remove(control);
            // Clearing the request stops the thumbnail refresh from detaching the control again on
            // later ticks.
            this.IsDetachRequested = false;
            this.IsDetached = true;
            return control;
        }

        public override void Disconnect()
        {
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
            // Only "CtrlAltDel" is recognised; it matches the Name of the single item
            // GetSpecialCommands returns.
            if (name == "CtrlAltDel")
            {
                control.SendCtrlAltDel();
            }
        }

        public override MenuItem[] GetSpecialCommands()
        {
            return new MenuItem[]
            {
                new MenuItem()
                {
                    Name = "CtrlAltDel",
                    Label = UIResources.mnuSendCtrlAltDelete
                },
            };
        }

        public override void FocusContent()
        {

            this.control.GrabFocus();
        }

        public override bool Setup(Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode mode)
        {
            this.control = new VNCControl();
            var result = control.Setup(Engine, connection);
            // Saved so Attach can restore the control's own style after a detach.
            this.DisplayStyle = control.DisplayStyle;
            return result;
        }

        protected override void CancelConnect()
        {
            control.Cancel();
        }

        protected override void OnConnect()
        {
            // Recording start is posted through ThreadManager; if it fails the view is closed, but
            // the connect below still runs.
            ThreadManager.Invoke(() =>
            {
                if (!RecorderManager.StartRecording(this))
                {
                    EmbeddedViewManager.Close(this);
                }
            });

            this.status = control.Connect();


            // Any non-zero status shows an error, and OnConnectCompleted then returns false.
            if (this.status != 0)
            {
                ThreadManager.Invoke(() =>
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, Connection.Name));
                });
            }
        }

        protected override bool OnConnectCompleted()
        {
            if (this.status != 0) return false;

            control.PerformAfterConnect();

            FocusContent();
            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();
            // The control is added when the view is shown, not in Setup.
            this.Add(this.control);
            ShowAll();
        }
    }
}
