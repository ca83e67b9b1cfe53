/*
 * Sends connection-override reads and writes for a hub data source to the hub's per-user override
 * store through DaldevelHubDataSourceManager. The keys are the parent's ID and its repository ID.
 * When the parent is offline or is a hub personal source, adds and removes do nothing and reads
 * return the base class's overrides. A remote failure goes to the parent if it implements
 * IHubExceptionHandler; otherwise the catch drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubConnectionOverrideSubDataSource : ConnectionOverrideSubDataSource
    {
        /// <summary>
        /// For non-personal hub sources this is true; for personal sources the base class decides.
        /// </summary>
        public override bool AreSavedIndividually => !ParentIsHubPersonal || base.AreSavedIndividually;

        public override bool IsImportSupported => !ParentIsHubPersonal || base.IsImportSupported;

        /// <summary>
        /// A null parent gives false, and a parent that is not a HubConnectionDataSource makes the
        /// cast throw InvalidCastException.
        /// </summary>
        private bool ParentIsHubPersonal => Parent is not null && ((HubConnectionDataSource)Parent).IsHubPersonal;

        public override void AddConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            if (Parent.IsOffline) return;
            // Personal hub sources keep no remote overrides, so the add is skipped.
            if (ParentIsHubPersonal) return;

            var hubDsInstanceId = Parent.ID;
            // The instance ID selects the hub and the repository ID, converted with ToGuid,
            // selects the data source within it.
            var hubDsDataSourceId = Parent.RepositoryID.ToGuid();
            try
            {
                DaldevelHubDataSourceManager.AddUserConnectionOverride(hubDsInstanceId, hubDsDataSourceId, connectionOverride);
            }
            catch(Exception e)
            {
                HandleException(e);
            }
        }

        public override List<BaseConnectionOverride> GetConnectionOverrides()
        {
            if (Parent.IsOffline) return base.GetConnectionOverrides();
            if (ParentIsHubPersonal) return base.GetConnectionOverrides();

            var hubDsInstanceId = Parent.ID;
            try
            {
                // Reads are keyed only by the instance ID, unlike add and delete, which also pass
                // the data source ID.
                return DaldevelHubDataSourceManager.GetUserConnectionOverrides(hubDsInstanceId).ToList();
            }
            catch (Exception e)
            {
                HandleException(e);
                // Falling back to the base list lets callers still receive a list after a remote
                // failure.
                return base.GetConnectionOverrides();
            }
        }

        public override void RemoveConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            if (Parent.IsOffline) return;
            if (ParentIsHubPersonal) return;

            var hubDsInstanceId = Parent.ID;
            var hubDsDataSourceId = Parent.RepositoryID.ToGuid();

            try
            {
                // The delete is keyed by the override's ConnectionID, not by the override object
                // itself.
                DaldevelHubDataSourceManager.DeleteUserConnectionOverride(hubDsInstanceId, hubDsDataSourceId, connectionOverride.ConnectionID);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler hubExceptionHandler)
            {
                hubExceptionHandler.HandleException(e);
            }
        }
    }
}
