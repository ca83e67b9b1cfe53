/*
 * Shows a busy window with a message and a pulsing progress bar that the user cannot close while
 * other work runs. It attaches to the given parent, or to the current modal window when none is
 * given. Show starts a 100 ms System.Timers timer. Each tick pulses the bar on the UI thread and
 * pumps pending events. Destroying the window stops the timer and detaches the handler.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class WaitProgressWindow : Window, Core.IWaitProgressWindow
    {
        [Builder.Object] private readonly ProgressBar progressBar;
        
        [Builder.Object] private readonly Label lblMessage;

        [Builder.Object] private readonly Image image;

        public WaitProgressWindow(string message, global::Gtk.Window parent = null) : this(message, parent, BuilderHelper.CreateBuilder())
        {
        }
        
        private WaitProgressWindow(string message, global::Gtk.Window parent, Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitProgressWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
           
            this.lblMessage.Text = message;
            
            this.image.Pixbuf = (Gdk.Pixbuf) ApplicationManager.Descriptor.ApplicationLarge;
            
            var parentWindow = parent ?? UIManager.GetCurrentModalWindow();
            var attached = parentWindow;
            this.TransientFor = parentWindow;
            this.AttachedTo = attached;

            this.timer.Elapsed += this.Timer_Login_Tick;
        } //ctor

        public void SetMessage(string message)
        {
            this.lblMessage.Text = message;
        } //SetMessage

        public void SetProgress(int progress)
        {
        } //SetProgress

        /// <summary>
        /// Field initializers run before the constructor body, so the timer already exists when the
        /// constructor hooks Elapsed.
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer(100);

        public new void Show()
        {
            base.Show();
            this.SetPosition(WindowPosition.CenterOnParent);
            this.progressBar.Pulse();
            this.timer.Start();
        }

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            this.timer.Enabled = false;
            this.timer.Elapsed -= this.Timer_Login_Tick;
        }
        
        /// <summary>
        /// Returning true from the delete event stops the default handling, so the window manager's
        /// close button does not close this window.
        /// </summary>
        private void OnDelete(object sender, DeleteEventArgs args)
        {
            args.RetVal = true;
        }

        /// <summary>
        /// The timer is disabled during the tick so that a slow DoEvents pass cannot overlap the
        /// next 100 ms tick. It is re-enabled at the end.
        /// </summary>
        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            ThreadManager.Invoke(this.progressBar.Pulse);
            ApplicationManager.DoEvents();
            this.timer.Enabled = true;
        }
    } //class
}
