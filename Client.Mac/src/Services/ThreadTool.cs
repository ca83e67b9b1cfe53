using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// ThreadManager's main-thread tool on macOS: AppKit's main thread, reached through NSObject's invoke methods.
    /// </summary>
    public class ThreadTool : ThreadManager.IThreadTool
    {
        private readonly NSObject invoker = new NSObject();

        public bool IsMain => NSThread.IsMain;

        public void DoInvokeOnMainThread(Action action) => invoker.InvokeOnMainThread(action);

        public void DoBeginInvokeOnMainThread(Action action) => invoker.BeginInvokeOnMainThread(action);
    }
}
