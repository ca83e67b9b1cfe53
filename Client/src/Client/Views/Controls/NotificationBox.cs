/*
 * Popover that shows a warning icon and a message, then fades out. Popup starts a two-second
 * timer. When that timer fires, or when the popover is clicked, StartFadeOut stops it and starts a
 * 100 ms fade timer. Each fade tick lowers opacity by 0.1 until it reaches zero, and then the box
 * is hidden. A static InUse flag is set on construction and cleared on close, when the box is also
 * disposed.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using static Gtk.Builder;

namespace Client.Views.Controls
{
    public class NotificationBox : Popover
    {
        [Object] private readonly Label lblText;
        [Object] private readonly Gtk.Image imgWarning;

        private Timer timer;

        private Timer fadeOutTimer;

        public NotificationBox(string message) : this(message, BuilderHelper.CreateBuilder(SourceFileCodeHelper.Path))
        {
        }

        private NotificationBox(string message, Builder builder) : base(builder.GetRawOwnedObject(nameof(NotificationBox)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            InUse = true;

            lblText.Text = message;
            imgWarning.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Error);

            ButtonPressEvent += StartFadeOut;
        }

        /// <summary>
        /// Shared by all instances: it becomes true when any box is constructed and false when one
        /// closes.
        /// </summary>
        public static bool InUse { get; private set; }

        public new void Popup()
        {
            base.Popup();
            timer = new Timer(2000);
            timer.Elapsed += StartFadeOut;
            timer.Start();
        }

        private void StartFadeOut(object sender, EventArgs args)
        {
            timer.Stop();
            timer.Close();
            // The click handler is removed so that a second click cannot start another fade timer.
            ButtonPressEvent -= StartFadeOut;
            fadeOutTimer = new Timer(100);
            fadeOutTimer.Elapsed += OnFadeOutTick;
            fadeOutTimer.Start();
        }

        private void OnFadeOutTick(object sender, ElapsedEventArgs args)
        {
            // Elapsed runs on a timer thread, so the opacity change and Hide are sent through ThreadManager.Invoke.
            ThreadManager.Invoke(new Action(() =>
            {
                Opacity -= 0.1;
                if (Opacity == 0)
                {
                    fadeOutTimer.Stop();
                    fadeOutTimer.Close();
                    Hide();
                }
            }), false, false);
        }

        private void OnClosed(object sender, EventArgs args)
        {
            InUse = false;
            RelativeTo = null;
            Dispose();
        }
    }
}
