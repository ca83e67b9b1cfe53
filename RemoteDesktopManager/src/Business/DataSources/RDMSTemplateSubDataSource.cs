/*
 * Adds, updates and deletes entry templates through the parent RDMS data source's client,
 * converting each Connection with RDMSBusinessHelper first. Add and edit show an error for any
 * result other than Success, while delete ignores the outcome.
 */
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    internal class RDMSTemplateSubDataSource : TemplateSubDataSource
    {
        /// <summary>
        /// Narrows the base Parent to the RDMS type; the cast throws if this sub-data-source is
        /// attached to a parent of another type.
        /// </summary>
        RDMSConnectionDataSource Parent => (RDMSConnectionDataSource)base.Parent;

        protected override void DoAdd(Connection connection)
        {
            var saveResult = this.Parent.Client.AddEntryTemplate(RDMSBusinessHelper.ToConnectionInfoEntity(this.Parent, connection, this.Parent.Context.SecurityProvider.DataSource));
            // A null reply from the client is shown as FatalError with a null message, so a
            // missing result is still reported as a failure.
            if (saveResult?.Result != SaveResult.Success)
            {
                RDMSConnectionDataSource.ShowSaveResultError(saveResult?.Result ?? SaveResult.FatalError, saveResult?.ErrorMessage);
            }
        }

        protected override void DoDelete(Connection connection)
        {
            this.Parent.Client.DeleteEntryTemplate(RDMSBusinessHelper.ToConnectionInfoEntity(this.Parent, connection, this.Parent.Context.SecurityProvider.DataSource));
        }

        protected override void DoEdit(Connection connection)
        {
            var saveResult = this.Parent.Client.UpdateEntryTemplate(RDMSBusinessHelper.ToConnectionInfoEntity(this.Parent, connection, this.Parent.Context.SecurityProvider.DataSource));
            if (saveResult?.Result != SaveResult.Success)
            {
                RDMSConnectionDataSource.ShowSaveResultError(saveResult?.Result ?? SaveResult.FatalError, saveResult?.ErrorMessage);
            }
        }
    }
}
