using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The privileged account an entry is opened with: the account and folder checked out, the
    /// data source that lent it, and the gateway and protocol the session goes through.
    /// </summary>
    public class PamOpenParameters
    {
        public PamOpenParameters()
        {
        }

        public PamOpenParameters(Guid accountID, Guid? folderID, Guid? gatewayID, BRAROVANApplicationProtocol? applicationProtocol)
        {
            AccountID = accountID;
            FolderID = folderID;
            GatewayID = gatewayID;
            ApplicationProtocol = applicationProtocol;
        }

        /// <summary>
        /// The form an automatic open builds from its arguments: the checkout and approval it rests on
        /// and the gateway and protocol asked for.
        /// </summary>
        public PamOpenParameters(Guid? CheckOutId, Guid? ApprovalId, Guid? DaldevelGatewayId, BRAROVANApplicationProtocol? RequestedAppProtocol)
        {
            this.CheckOutId = CheckOutId;
            this.ApprovalId = ApprovalId;
            GatewayID = DaldevelGatewayId;
            ApplicationProtocol = RequestedAppProtocol;
        }

        public Guid? AccountID { get; set; }

        public Guid? ApprovalId { get; set; }

        public Guid? CheckOutId { get; set; }

        public BRAROVANApplicationProtocol? ApplicationProtocol { get; set; }

        public BaseConnectionDataSource DataSource { get; set; }

        public Guid? FolderID { get; set; }

        public Guid? GatewayID { get; set; }
    }
}
