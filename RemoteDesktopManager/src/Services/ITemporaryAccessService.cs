/*
 * Contract for temporary access to connections: whether the feature is supported and allowed for a
 * connection, whether an access request action is approved, which access requests are active, and
 * validation of an action into a CanExecuteResult.
 */
using System;
using System.Security.Cryptography;
using Daldevel.Cloud.HubApiWrapper.Model.Response;
using Daldevel.Drawing;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Clients.Common;
using Daldevel.Hub.Interoperability;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITemporaryAccessService : IService
    {
        bool IsSupported { get; }
        bool IsTemporaryAccessAllowed(Connection connection);
        bool CheckForAccessApproved(Guid connectionID, AccessRequestAction action);

        /// <summary>
        /// The userID argument may be null, and refreshCache is true unless the caller passes
        /// false.
        /// </summary>
        AccessRequestEntity[] GetActiveAccessRequests(Guid connectionID, Guid? userID, bool refreshCache = true);

        CanExecuteResult ValidateTemporaryAccess(Connection connection, AccessRequestAction action);
    }
}
