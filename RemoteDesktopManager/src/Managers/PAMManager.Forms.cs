using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The forms the macOS front end calls without a data source (its older copy of this class): each works on the
    /// current data source's PAM and hands on to this class's own method.
    /// </summary>
    public static partial class PAMManager
    {
        /// <summary>
        /// Approves or denies a checkout request of the current data source.
        /// </summary>
        public static void ApprovePAM(PamCheckout pamCheckout)
        {
            ProcessCheckoutRequest(pamCheckout, ConnectionManager.DataSource?.Pam);
        }

        /// <summary>
        /// Checks in a checkout of the current data source.
        /// </summary>
        public static void CheckInPAM(PamCheckout pamCheckout)
        {
            CheckInPAM(pamCheckout, ConnectionManager.DataSource?.Pam);
        }

        /// <summary>
        /// Returns empty strings for both values when there is no data source, no entries, or the choice is
        /// cancelled.
        /// </summary>
        public static (string entryId, string entryName) SelectPAMCredentialFromPrompt()
        {
            var (entryID, entryName, _) = SelectPAMCredentialFromPrompt(ConnectionManager.DataSource);

            return (entryID, entryName);
        }

        /// <summary>
        /// Opens the connection with the borrowed account; the engine form of the callers that open from a dashboard.
        /// </summary>
        public static void OpenConnection(ConnectionEngine engine, Connection connection, Guid? gatewayID, BRAROVANApplicationProtocol? applicationProtocol, PamCredentialForBrokering account, string password)
        {
            OpenConnection(connection, gatewayID, applicationProtocol, account, password);
        }

        /// <summary>
        /// Prompts for a credential of the engine's data source.
        /// </summary>
        public static (string entryID, string entryName, string repositoryID) SelectPAMCredentialFromPrompt(ConnectionEngine engine, bool isBRAROVANCredentialMode = false)
        {
            return SelectPAMCredentialFromPrompt(engine?.DataSource, isBRAROVANCredentialMode);
        }
    }
}
