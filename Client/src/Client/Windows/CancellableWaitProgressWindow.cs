/*
 * Shows a modal wait dialog while a supplied action runs on a background thread. A progress bar
 * pulses once a second until the action finishes or the user cancels. The public constructor goes
 * through a private one that wires the widgets, creates the timer and starts the background work;
 * it then pulses once and starts the timer. The closed flag is shared by the completion path and
 * the cancel handler. Whichever runs first stops the timer and responds, with Ok on completion or
 * Cancel on cancel, and the other then does nothing.
 */
using System;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Action = System.Action;

namespace Client.Windows
{
    public class CancellableWaitProgressWindow : BaseModalDialog
    {
        /// <summary>
        /// Invoked by OnCancel before the Cancel response. When null, cancelling only closes the
        /// dialog.
        /// </summary>
        private Action cancelAction;
        /// <summary>
        /// Elapsed fires every 1000 ms on a thread-pool thread, so the handler sends each pulse to
        /// the UI thread.
        /// </summary>
        private readonly Timer timer;

        [Builder.Object]
        private readonly Gtk.ProgressBar progressBar;

        [Builder.Object]
        private readonly Gtk.Label lblMessage;

        [Builder.Object]
        private readonly Gtk.Image imgWait;

        /// <summary>
        /// Read and written on the UI thread by both close paths, so only the first close acts.
        /// </summary>
        private bool closed;

        public CancellableWaitProgressWindow(string message, Action action, Action cancelAction) : this(message, action, cancelAction, BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
            
            this.timer.Start();
        }
        
        private CancellableWaitProgressWindow(string message, Action action, Action cancelAction, Builder builder) : base(builder.GetRawOwnedObject(nameof(CancellableWaitProgressWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            
            this.cancelAction = cancelAction;
            
            this.imgWait.Pixbuf = (Pixbuf)ApplicationManager.Descriptor.ApplicationLarge;

            this.lblMessage.Text = message;

            timer = new Timer(1000);
            timer.Elapsed += Timer_Login_Tick;
            
            ThreadManager.ExecuteInBackground(_ =>
            {
                try
                {
                    action?.Invoke();
                }
                catch (Exception ex)
                {
                    // A TryGoOfflineException is swallowed without logging and any other exception
                    // is logged silently. In both cases the finally block still closes the dialog
                    // with an Ok response.
                    if (!ErrorManager.IsException<TryGoOfflineException>(ex))
                    {
                        LogManager.LogSilentError(ex);
                    }
                }
                finally
                {
                    // Completion responds Ok only if cancel has not already set closed.
                    // Respond and Hide touch GTK widgets, so they are marshalled to the UI
                    // thread, where the check on closed is also made.
                    ThreadManager.Invoke(() =>
                    {
                        if (!closed)
                        {
                            closed = true;

                            this.timer.Close();

                            this.Respond(ResponseType.Ok);
                            this.Hide();
                        }
                    });
                }
            });
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            // Elapsed runs off the UI thread, so the GTK call is invoked through ThreadManager.
            ThreadManager.Invoke(() => progressBar.Pulse());
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Completion may already have responded Ok; a second response and a second call to
            // cancelAction are skipped.
            if (closed)
            {
                return;
            }

            closed = true;
            
            this.timer.Close();
            
            this.cancelAction?.Invoke();

            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
    }
}
