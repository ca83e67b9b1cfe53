/*
 * Holds the chosen file-moving action and whether it applies to all.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISkipStopReplaceResult
    {
        FileMovingAction Action { get; }
        bool ApplyToAll { get; }
    }
}
