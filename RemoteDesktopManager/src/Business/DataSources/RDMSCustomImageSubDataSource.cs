/*
 * Saves custom image connections through the parent RDMS data source's client. Add and update send
 * each Connection converted to a CustomImage, and delete sends only its ID. A null result or any
 * result other than Success is reported through ShowSaveResultError, with Unknown when no result
 * came back.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.V2.Infractructure.Models;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSCustomImageSubDataSource : CustomImageSubDataSource
    {
        /// <summary>
        /// This hides the base Parent behind a cast, which throws InvalidCastException if the
        /// parent is any other data source type.
        /// </summary>
        RDMSConnectionDataSource Parent => (RDMSConnectionDataSource)base.Parent;

        protected override void DoAdd(Connection connection)
        {
            var result = Parent.Client.AddCustomImage(new CustomImage(connection));

            if (result != null && result.Result == SaveResult.Success)
            {
                // The server-assigned ID is copied onto the connection, and DoDelete later sends
                // this ID.
                connection.ID = result.Data.ID;
                return;
            }

            RDMSConnectionDataSource.ShowSaveResultError(result?.Result ?? SaveResult.Unknown, result?.ErrorMessage);
        }

        protected override void DoDelete(Connection connection)
        {
            var result = Parent.Client.DeleteCustomImage(connection.ID);

            if (result == null || result.Result != SaveResult.Success)
            {
                RDMSConnectionDataSource.ShowSaveResultError(result?.Result ?? SaveResult.Unknown, result?.ErrorMessage);
            }
        }

        protected override void DoEdit(Connection connection)
        {
            var result = Parent.Client.UpdateCustomImage(new CustomImage(connection));

            if (result == null || result.Result != SaveResult.Success)
            {
                RDMSConnectionDataSource.ShowSaveResultError(result?.Result ?? SaveResult.Unknown, result?.ErrorMessage);
            }
        }
    }
}
