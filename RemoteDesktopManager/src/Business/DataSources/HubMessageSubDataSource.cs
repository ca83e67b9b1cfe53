/*
 * Exposes hub messaging for a parent data source. The capability flags combine the parent's login
 * and offline state with the authenticated user's hub permissions, and each operation forwards to
 * the hub manager keyed by the parent's ID. While the parent is offline, operations return at
 * once, or with an empty array for reads. Exceptions from hub calls are caught and passed to the
 * parent when it implements IHubExceptionHandler, and otherwise dropped.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubMessageSubDataSource : MessageSubDataSource
    {
        /// <summary>
        /// Deletion is always advertised, although DeleteMessage does nothing while the parent is
        /// offline.
        /// </summary>
        public override bool CanDeleteMessage => true;
        public override bool CanSendConnections 
        { 
            get 
            {
                // Each read asks the hub for the authenticated user, so this is not a cheap
                // property.
                return Parent.IsLogged
                       && !Parent.IsOffline
                       && DaldevelHubDataSourceManager.CanUserSendMessagesWithAttachments(DaldevelHubDataSourceManager.GetAuthenticatedUser(Parent.ID, false), Parent.Context.DataSourceSettings.SecureMessagePermission);
            } 
        }
        public override bool CanSendMessage
        { 
            get
            {
                // Mirrors CanSendConnections but checks plain send rights instead of attachment
                // rights, against the same secure-message permission setting.
                return Parent.IsLogged
                       && !Parent.IsOffline
                       && DaldevelHubDataSourceManager.CanUserSendMessages(DaldevelHubDataSourceManager.GetAuthenticatedUser(Parent.ID, false), Parent.Context.DataSourceSettings.SecureMessagePermission);
            } 
        }
        /// <summary>
        /// Goes through ParentIsHubPersonal, so a null parent counts as supported.
        /// </summary>
        public override bool IsSupported => !ParentIsHubPersonal;
        public override bool IsSupportedAttachments => false;
        
        /// <summary>
        /// Direct cast: a parent of any other data source type throws InvalidCastException here.
        /// </summary>
        private bool ParentIsHubPersonal => Parent != null && ((HubConnectionDataSource)Parent).IsHubPersonal;

        /// <summary>
        /// Only offline is checked here, not login state.
        /// </summary>
        public override void DeleteMessage(Guid messageId)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            Guid dataSourceId = Parent.ID;
            try
            {
                DaldevelHubDataSourceManager.DeleteMessage(dataSourceId, messageId);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override DataSourceMessage[] GetCurrentUserMessages()
        {
            if (Parent.IsOffline)
            {
                // Offline yields an empty array rather than null, so callers can enumerate the
                // result without a null check.
                return Array.Empty<DataSourceMessage>();
            }

            Guid dataSourceId = Parent.ID;

            try
            {
                return DaldevelHubDataSourceManager.GetCurrentUserMessages(dataSourceId);
            }
            catch (Exception e)
            {
                HandleException(e);
                // A failed fetch also returns an empty array, so to the caller it looks the same
                // as having no messages.
                return Array.Empty<DataSourceMessage>();
            }
        }

        public override void SendMessage(DataSourceMessage message, bool includePassword = false, Connection connection = null)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            Guid dataSourceId = Parent.ID;
            try
            {
                // The includePassword flag and the optional connection are passed to the hub
                // unchanged.
                DaldevelHubDataSourceManager.SendMessage(dataSourceId, message, includePassword, connection);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void UpdateMessage(DataSourceMessage message)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            Guid dataSourceId = Parent.ID;
            try
            {
                // Updating always marks the message read on the caller's object before sending it,
                // even if the send then fails.
                message.IsRead = true;
                DaldevelHubDataSourceManager.UpdateMessage(dataSourceId, message);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        
        /// <summary>
        /// Without an IHubExceptionHandler parent the exception is simply discarded, so failures of
        /// the hub calls above never leave these methods.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler hubHandler)
            {
                hubHandler.HandleException(e);
            }
        }
    }
}
