/*
 * Shows a wait progress indicator through the UI service when constructed and hides it on Dispose,
 * so a using block keeps it visible only for that scope.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using static Daldevel.RemoteDesktopManager.Kernel;
    public class WaitProgressHandler : IDisposable
    {
        /// <summary>
        /// Set by the first Hide so that a later Hide or Dispose does not call HideWaitProgress a
        /// second time.
        /// </summary>
        private bool hidden = false;
        public WaitProgressHandler(string message, int delay)
        {
            UIService.ShowWaitProgress(message, delay);
        }

        public WaitProgressHandler(string message)
        {
            UIService.ShowWaitProgress(message);
        }

        public void Dispose()
        {
            this.Hide();
        }

        public void Hide()
        {
            if (hidden)
                return;

            UIService.HideWaitProgress();
            this.hidden = true; ;
        }
    }
}
