/*
 * Shows a modal wait dialog while a caller-supplied action runs on a background thread, with a
 * progress bar pulsed once a second and a cancel path. The private constructor builds the widgets
 * and starts the action at once; the public constructor then pulses the bar and starts the timer.
 * Whichever comes first, the action finishing or the user cancelling, closes the dialog: the
 * shared closed flag lets only the first one respond, with Ok for completion or Cancel for
 * cancellation.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using System;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Client.Windows
{
    public class CancellableWaitProgressWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ProgressBar progressBar;  
        [Builder.Object] private readonly Label lblMessage;
        [Builder.Object] private readonly Image imgWait;
        
        /// <summary>
        /// Ticks every 1000 ms with the default auto-reset and is closed by whichever path ends the
        /// dialog.
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// Called from OnCancel before the dialog responds, so the caller can stop the background
        /// work; it may be null.
        /// </summary>
        private Action cancelAction;
        private bool closed;

        public CancellableWaitProgressWindow(string message, Action action, Action cancelAction) : this(message, action, cancelAction, BuilderHelper.CreateBuilder())
        {
            this.progressBar.Pulse();
            this.timer.Start();
        }

        private CancellableWaitProgressWindow(string message, Action action, Action cancelAction, Builder builder) : base(builder.GetRawOwnedObject("CancellableWaitProgressWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.cancelAction = cancelAction;
            this.imgWait.Pixbuf = (Pixbuf)ApplicationManager.Descriptor.ApplicationLarge;
            this.lblMessage.Text = message;


            // The timer is created here but only started by the public constructor, after the
            // first manual pulse.
            timer = new Timer(1000);
            timer.Elapsed += Timer_Login_Tick;
            
            ThreadManager.ExecuteInBackground(o =>
            {
                try
                {
                    // A null action does nothing, and the finally block below still answers Ok
                    // straight away.
                    action?.Invoke();
                }
                catch(Exception ex)
                {
                    // Exceptions of type TryGoOfflineException are swallowed without logging;
                    // every other exception is logged silently, and the dialog still closes with
                    // Ok.
                    if (!ErrorManager.IsException<TryGoOfflineException>(ex))
                        LogManager.LogSilentError(ex);
                }
                finally
                {
                    // The closed flag keeps a late finish from responding a second time after
                    // OnCancel already answered Cancel. Respond and Hide touch GTK widgets, so
                    // they are marshalled to the UI thread, where the flag is also checked; the
                    // background thread does not wait for them.
                    ThreadManager.Invoke(new Action(() =>
                    {
                        if (closed)
                            return;
                        closed = true;
                        timer.Close();
                        Respond(ResponseType.Ok);
                        this.Hide();
                    }), waitProcessingFinish:false);
                }
            });
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            // System.Timers raises Elapsed on a pool thread, so the pulse is posted to the UI
            // thread without waiting.
            ThreadManager.Invoke(new Action(() => this.progressBar.Pulse()), waitProcessingFinish:false);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Ignores a second cancel, or a cancel arriving after the background path has already
            // responded Ok.
            if (closed)
                return;
            closed = true;
            
            timer.Close();
            // The cancel callback runs before Respond, so the caller sees the cancellation before
            // the Cancel response is delivered.
            cancelAction?.Invoke();
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}
