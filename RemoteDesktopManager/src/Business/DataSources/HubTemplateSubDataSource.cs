/*
 * Saves and deletes global templates on the Hub for the parent data source, with add and edit both
 * going through PutTemplate, which saves into RepositoryManager.GlobalRepositoryID. When the
 * parent is offline or not logged in, nothing is sent. Errors reach the parent only if it
 * implements IHubExceptionHandler; otherwise they are dropped.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubTemplateSubDataSource : TemplateSubDataSource
    {
        protected override void DoAdd(Connection connection)
        {
            // Adding and editing make the same save call, so nothing here distinguishes a new
            // template from an existing one.
            PutTemplate(connection);
        }

        protected override void DoDelete(Connection connection)
        {
            if (Parent.IsOffline || !Parent.IsLogged)
            {
                return;
            }

            try
            {
                DaldevelHubDataSourceManager.DeleteGlobalTemplate(Parent.ID, connection.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        protected override void DoEdit(Connection connection)
        {
            PutTemplate(connection);
        }
        
        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler hubHandler)
            {
                hubHandler.HandleException(e);
            }
        }

        private void PutTemplate(Connection connection)
        {
            if (Parent.IsOffline || !Parent.IsLogged)
            {
                return;
            }

            try
            {
                DaldevelHubDataSourceManager.SaveGlobalTemplate(Parent.ID, RepositoryManager.GlobalRepositoryID, connection);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
    }
}
