/*
 * Runs a caller-supplied action on a background thread while a dialog shows a message and an
 * animated progress bar, then closes the dialog when the action ends. The host's OK button is
 * retitled Cancel and its real Cancel button hidden, so the one visible button cancels. The
 * _dialogClosed flag is shared by the background completion path and the button handler: after the
 * user cancels, the completion path sees it and skips its own close.
 */
using AppKit;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CancellableWaitProgressViewController")]
    public class CancellableWaitProgressViewController : Client.BaseViewController
    {
        private readonly Action _action;
        private readonly Action _cancelAction;
        private bool _dialogClosed;
        /// <summary>
        /// Default text until the three-argument constructor replaces it; exported below as
        /// "message" for the nib to read.
        /// </summary>
        private string _message = UIResources.lblLoading + "...";

        public CancellableWaitProgressViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CancellableWaitProgressViewController(NSCoder coder) : base(coder)
        {
        }

        public CancellableWaitProgressViewController(string message, Action action, Action cancelAction) : base("CancellableWaitProgressView", NSBundle.MainBundle)
        {
			_message = message;
			_action = action;
			_cancelAction = cancelAction;
        }

        public new CancellableWaitProgressView View => (CancellableWaitProgressView)base.View;

        [Export("message")]
        private string Message => _message;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butCancel;
				DialogHost.CancelButton.Hidden = true;
			}
			
			progressBar.StartAnimation(this);

            // Exceptions from the action never reach the caller: TryGoOfflineException is dropped
            // unlogged and any other is logged silently.
            Task.Run(() =>
            {
                try
                {
                    _action?.Invoke();
                }
                catch (Exception ex)
                {
                    if (!ErrorManager.IsException<TryGoOfflineException>(ex))
                    {
                        LogManager.LogSilentError(ex);
                    }
                }
                finally
                {
                    // Closing is marshalled to the UI thread, and the flag check keeps a dialog
                    // the user already cancelled from being closed again with OK.
                    ThreadManager.Invoke(() =>
                    {
                        if (!_dialogClosed)
                        {
                            _dialogClosed = true;
                            DialogHost.Close(DialogResult.OK);
                        }
                    });
				}
			});
        }

        /// <summary>
        /// Sets the flag before invoking the cancel action, closes with Cancel, and returns false
        /// in every case.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            _dialogClosed = true;
            _cancelAction?.Invoke();
            DialogHost?.Close(DialogResult.Cancel);

            return false;
        }

        [Outlet]
        private NSProgressIndicator progressBar { get; set; }

        /// <summary>
        /// Nulling the outlet after disposing it makes a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (progressBar != null)
            {
                progressBar.Dispose();
                progressBar = null;
            }
        }
    }
}
