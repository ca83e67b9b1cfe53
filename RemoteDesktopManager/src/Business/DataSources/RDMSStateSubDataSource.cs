/*
 * Manages connection states on the server (check-out, check-in, edit locks, and closing running
 * sessions), one method per operation. Each method first checks that the feature is supported,
 * that the AllowConnectionStates setting is on, that a connection ID is given and that the
 * application is online. If any check fails, it returns false or null without contacting the
 * server. CheckIn alone reports the server's result; the other write operations return true once
 * the call is sent. DeleteAllStatesFromConnection chains CheckIn, MarkAsClosedRunnings and
 * ReleaseLockEdit to clear every state of one connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class RDMSStateSubDataSource : StateSubDataSource
{
    public override bool IsSupported => true;
    public override bool IsSupportedCheckInOverride => true;
    public override bool IsSupportedMarkAsClosedRunnings => true;

    /// <summary>
    /// The parent cast with "as", so it is null when the parent is any other data source type.
    /// </summary>
    protected RDMSConnectionDataSource DataSource => base.Parent as RDMSConnectionDataSource;

    public override bool CheckIn(Guid connectionID)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connectionID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        // The only write here whose return value reflects the server's SaveResult; anything other
        // than Success gives false.
        return DataSource.Client.CheckIn(connectionID).Result == SaveResult.Success;
    }

    public override bool CheckOut(Connection connection, string comment, DateTime? expirationDate)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connection.ID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        // The server's reply is not examined, so true means only that the request was sent.
        DataSource.Client.CheckOut(connection.ID, comment, expirationDate);
        return true;
    }

    public override bool DeleteAllStatesFromConnection(Guid connectionID)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        if (connectionID == Guid.Empty)
        {
            return false;
        }
        if (DataSource == null)
        {
            return false;
        }
        // Each call repeats its own guards, and their results are ignored. The method returns true
        // once its own checks pass, even if a step did nothing.
        CheckIn(connectionID);
        MarkAsClosedRunnings(connectionID);
        ReleaseLockEdit(connectionID);
        return true;
    }

    public override ConnectionStateInformation[] GetAllConnectionStates()
    {
        if (!IsSupported)
        {
            return null;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return null;
        }
        if (OfflineManager.IsOffline)
        {
            return null;
        }
        // Scoped to the current repository, whose ID is converted to a Guid.
        return DataSource.Client.GetAllConnectionStates(RepositoryManager.RepositoryID.ToGuid());
    }

    public override ConnectionStateInformationDetail GetCheckOut(string connectionID, bool canRetry = true)
    {
        if (!IsSupported)
        {
            return null;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return null;
        }
        if (string.IsNullOrEmpty(connectionID))
        {
            return null;
        }
        if (OfflineManager.IsOffline)
        {
            return null;
        }
        // connectionID must be GUID text; Guid.Parse throws a FormatException for any other
        // non-empty string.
        return DataSource.Client.GetCheckOut(Guid.Parse(connectionID));
    }

    public override ConnectionStateInformationDetail GetLockEdit(string connectionID)
    {
        if (!IsSupported)
        {
            return null;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return null;
        }
        if (string.IsNullOrEmpty(connectionID))
        {
            return null;
        }
        if (OfflineManager.IsOffline)
        {
            return null;
        }
        // Same rule as GetCheckOut: the ID must parse as a GUID, or Guid.Parse throws.
        return DataSource.Client.GetLockEdit(Guid.Parse(connectionID));
    }

    public override bool LockEdit(Connection connection)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connection.ID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        // Sent without checking the reply; true means only that the lock request was made.
        DataSource.Client.LockEdit(connection.ID);
        return true;
    }

    public override bool MarkAsClosed(Guid connectionID)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connectionID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        DataSource.Client.MarkAsClosed(connectionID);
        return true;
    }

    public override bool MarkAsClosedRunnings(Guid connectionID)
    {
        if (!IsSupported)
        {
            return false;
        }
        // Unlike the other operations, this one also requires the separate MarkAsClosedRunnings
        // capability flag, which is constantly true here.
        if (!IsSupportedMarkAsClosedRunnings)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connectionID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        DataSource.Client.MarkAsClosedRunnings(connectionID);
        return true;
    }

    public override bool ReleaseLockEdit(Guid connectionID)
    {
        if (!IsSupported)
        {
            return false;
        }
        if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
        {
            return false;
        }
        if (connectionID == Guid.Empty)
        {
            return false;
        }
        if (OfflineManager.IsOffline)
        {
            return false;
        }
        // Sent without checking the reply, so releasing a lock that does not exist still returns
        // true.
        DataSource.Client.ReleaseLockEdit(connectionID);
        return true;
    }
}
