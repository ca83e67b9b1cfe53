/*
 * Carries a temporary-access grant prompt's answer: cancel flag, chosen action, user, permission
 * set or hub entry permission, message, and the start and end times.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPromptGrantTemporaryAccessResult
    {
        AccessRequestAction Action { get; }

        bool Canceled { get; }

        DateTime EndTime { get; }

        HubEntryPermission HubEntryPermission { get; }

        string Message { get; }

        PermissionSet PermissionSet { get; }

        DateTime StartTime { get; }

        UserEntity User { get; }
    }
}
