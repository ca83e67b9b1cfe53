using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    internal static class ApplicationManagerLifetime
    {
        extension(ApplicationManager)
        {
            /// <summary>
            /// At termination: releases the application service when it holds resources.
            /// </summary>
            internal static void Dispose() => (Kernel.ApplicationService as IDisposable)?.Dispose();
        }
    }
}
