/*
 * Disposable waiting indicator with a settable delay, a hide call and a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;

    public interface IWaitingForAgent : IDisposable
    {
        bool Canceled { get; }
        int Delay { get; set; }

        void Hide();
    }
}
