/*
 * A popover that shows a warning icon and a message, then fades itself out. Popup starts a
 * two-second timer. Either that timer or a click on the box calls StartFadeOut, which starts a 100
 * ms timer that lowers opacity by 0.1 per tick on the UI thread and hides the popover once it
 * reaches 0. The static InUse flag is set on construction and cleared in OnClosed, which also
 * disposes the widget.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Timer = System.Timers.Timer;

namespace Client.Views.Controls
{
    public class NotificationBox : Popover
    {
        [Builder.Object]
        private readonly Label lblText;

        [Builder.Object]
        private readonly Image imgWarning;

        private Timer timer;
        private Timer fadeOutTimer;

        public NotificationBox(string message) : this(message, BuilderHelper.CreateBuilder())
        {
        }

        private NotificationBox(string message, Builder builder) : base(builder.GetRawOwnedObject(nameof(NotificationBox)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            InUse = true;
            this.lblText.Text = message;
            this.imgWarning.Pixbuf = ImageResources.WarningLarge;
            this.ButtonPressEvent += StartFadeOut;
        }

        /// <summary>
        /// Shared across all instances, so it reflects only whether the most recently created box
        /// has closed.
        /// </summary>
        public static bool InUse { get; private set; }

        public new void Popup()
        {
            base.Popup();

            // StartFadeOut stops this timer, so Popup must run before a click can start the fade.
            this.timer = new Timer(2000);
            this.timer.Elapsed += StartFadeOut;
            this.timer.Start();
        }
    
        private void StartFadeOut(object sender, EventArgs args)
        {
            this.timer.Stop();
            this.timer.Close();
            // Detaching the click handler keeps further clicks from starting a second fade timer.
            this.ButtonPressEvent -= StartFadeOut;
        
            this.fadeOutTimer = new Timer(100);
            this.fadeOutTimer.Elapsed += OnFadeOutTick;
            this.fadeOutTimer.Start();
        }

        private void OnFadeOutTick(object sender, ElapsedEventArgs args)
        {
            // Timer callbacks run off the UI thread, so the fade and hiding are marshalled through
            // ThreadManager.
            ThreadManager.Invoke(() =>
            {
                // Starting from full opacity, ten ticks (about one second) bring the value to 0.
                this.Opacity -= 0.1;

                if (this.Opacity == 0)
                {
                    this.fadeOutTimer.Stop();
                    this.fadeOutTimer.Close();

                    this.Hide();
                }
            }, false, false);
        }

        private void OnClosed(object sender, EventArgs args)
        {
            InUse = false;
            this.RelativeTo = null;
            this.Dispose();
        }
    }
}
