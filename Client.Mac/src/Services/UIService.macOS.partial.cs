/*
 * Gives the macOS user-interface service two helpers and a set of result types. The first helper
 * looks for an open embedded connection view across the main window and any undocked windows. The
 * second finds or creates a tree node for a piece of software, using a string tag as its key. The
 * private result classes hold the values that the service's interface methods return, with
 * Canceled flags, selections and entered text. The helpers share no state with each other or with
 * the result classes.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using Client;
using Client.Availability;
using Client.Controls.Forms;
using Client.Forms;
using Client.Macros;
using Core;
using Core.Macros;
using Core.Keepass;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.Wayk;
using Daldevel.Wayk.Resources;
using Microsoft.Rest.Azure.OData;
using Newtonsoft.Json;
using PasswordManagerAccess.IPassLib;
using PasswordManagerAccess.Common;
using static System.PlatWrapper;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.Cloud.ApiWrapper.ApiModels;
using Daldevel.Resources;
using Daldevel.VMware;
using Rebex.Net;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Returns the first matching container view, searching the main form's MDI children before
        /// those of undocked windows, in child order within each form. It returns null when nothing
        /// matches.
        /// </summary>
        internal static IEmbeddedContainerView GetEmbeddedViewByConnection(Connection con)
        {
            // Enumerable.Union drops duplicates, so a form that is both the main form and in the
            // undocked list is scanned only once.
            foreach (var form in new IFormMac[] { GlobalManager.MainForm }.Union(RemoteDesktopManager.Managers.EmbeddedViewManager.UndockedWindows))
            {
                foreach (var c in form.MdiChildren)
                {
                    // The as-cast followed by the type pattern lets null and non-container
                    // children fall through, so only real container views reach the connection
                    // check.
                    if ((c as IEmbeddedContainerView) is IEmbeddedContainerView d)
                    {
                        // Dashboard view controllers are skipped even when their container holds
                        // the requested connection, so only non-dashboard embedded views can be
                        // returned.
                        var b = d.EmbeddedView as EmbeddedDashboardViewController;

                        if (b == null)
                        {
                            // A view with no connection never matches; only a view whose
                            // connection ID equals the requested one is returned. A null con
                            // throws here once a bound view is reached.
                            if (d.Connection != null && d.Connection.ID == con.ID)
                            {
                                return d;
                            }
                        }
                    }
                }
            }

            // Reached when no form has a matching child, including when every window has no MDI
            // children or every candidate is a dashboard.
            return null;
        }

        /// <summary>
        /// Find-or-create keyed by key. It returns null for a null parent, returns an existing
        /// child whose Tag is a string equal to key, and otherwise appends a new child labeled
        /// softwareName. For example, calling it twice with key "k" returns the node from the first
        /// call, still showing the first label even if softwareName differs.
        /// </summary>
        private Client.ITreeListNode AppendSoftwareNode(Client.ITreeListNode parentNode, string key, string softwareName)
        {
            if (parentNode == null)
                return null;

            foreach (Client.ITreeListNode n in parentNode.Nodes)
            {
                if (n.Tag != null)
                {
                    // A non-string Tag never matches, even if its ToString() equals key, so the
                    // key must be stored as a string for lookups to find it.
                    if ((n.Tag is string) && n.Tag.ToString() == key)
                        return n;
                }
            }

            var node = parentNode.Nodes.AppendNode(new string[] { softwareName }, parentNode);
            // Storing key as a string Tag is what the search loop above checks, so later calls
            // with the same key reuse this node rather than adding a duplicate.
            node.Tag = key;
            // New software nodes use image 0 both normally and when selected.
            node.ImageIndex = 0;
            node.SelectImageIndex = 0;
            return node;
        }

        /// <summary>
        /// This class and each of the result classes after it, through ExtractCredentialResult, is
        /// a mutable bag of auto-properties with no logic of its own. All values start at their
        /// type defaults until the caller assigns them.
        /// </summary>
        private class AuthAnvilEntryResult : IAuthAnvilEntryResult
        {
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public bool IsConnected { get; set; }
        }

        private class AwsCreateConnectionOptionsResult : IAwsCreateConnectionOptionsResult
        {
            public bool Canceled { get; set; }
            public string SelectedHost { get; set; }
        }

        private class ChangeVaultPasswordResult : IChangeVaultPasswordResult
        {
            public string Password { get; set; }
            public string ConfirmPassword { get; set; }
            public bool Canceled { get; set; }
        }

        private class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        private class ConvertWithTemplateResult : IConvertWithTemplateResult
        {
            public bool AddTemplateSubConnections { get; set; }
            public bool Canceled { get; set; }
            public bool ClearCurrentSubConnections { get; set; }
            public bool KeepCredentials { get; set; }
            public bool KeepCustomImage { get; set; }
            public bool KeepDescription { get; set; }
            public bool KeepEntryName { get; set; }
            public bool KeepGroup { get; set; }
            public bool KeepHost { get; set; }
            public bool KeepInformation { get; set; }
            public bool KeepPort { get; set; }
            public bool KeepTags { get; set; }
            public bool KeepVPN { get; set; }
            public string TemplateID { get; set; }
        }

        private class ConvertWithTypeResult : IConvertWithTypeResult
        {
            public bool Canceled { get; set; }
            public string SelectedDetailID { get; set; }
            public ConnectionTypeDescriptor SelectedTypeDescriptor { get; set; }
        }

        private class CredentialTypeResult : ICredentialTypeResult
        {
            public bool Canceled { get; set; }
            public string ConnectionSubType { get; set; }
            /// <summary>
            /// Fully qualified, which keeps the name distinct from any other
            /// CredentialResolverConnectionType reachable through the many imported namespaces.
            /// </summary>
            public Daldevel.RemoteDesktopManager.CredentialResolverConnectionType CredentialType { get; set; }
        }

        private class DashlaneLoginResult : Core.IDashlaneLoginResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
            public bool Retry { get; set; }
        }

        private class DropBoxLoginResult : IDropBoxLoginResult
        {
            public bool Canceled { get; set; }
            public string Secret { get; set; }
            public string Token { get; set; }
        }

        private class Duo2FAResult : Core.IDuo2FAResult
        {
            public bool Canceled { get; set; }
            /// <summary>
            /// Duo factor and device types come from the PasswordManagerAccess Duo namespace and
            /// are written fully qualified for the same reason.
            /// </summary>
            public PasswordManagerAccess.Duo.DuoFactor DuoFactor { get; set; }
            public PasswordManagerAccess.Duo.DuoDevice DuoDevice { get; set; }
            public bool Remember { get; set; }
        }

        private class DuoAuthenticationResult : IDuoAuthenticationResult
        {
            public bool Canceled { get; set; }
            public bool IsAllowed { get; set; }
            public RDMSLoginInfo LoginInfo { get; set; }
            public string Passcode { get; set; }
        }

        private class ExportModeResult : IExportModeResult
        {
            public bool Canceled { get; set; }
            public bool ExcludeShortcuts { get; set; }
            public RDMExportVersion ExportFileVersion { get; set; }
            public string FileName { get; set; }
            public bool IncludeAttachments { get; set; }
            public bool IncludeCredentials { get; set; }
            public bool IncludeDocumentation { get; set; }
            public bool IncludeFavorite { get; set; }
            /// <summary>
            /// Held as a plain string on this result, with no protection applied by this class.
            /// </summary>
            public string MasterKey { get; set; }
            public bool RemoveAllFolders { get; set; }
        }

        private class ExtractCredentialResult : IExtractCredentialResult
        {
            public bool ApplyToAllMatchingSession { get; set; }
            public bool CheckOTPs { get; set; }
            public bool CreateCredentialInSameGroup { get; set; }
            public string NewCredentialEntryName { get; set; }
        }

        private partial class GoogleDriveAuthenticationResult : IGoogleDriveAuthenticationResult
        {
            /// <summary>
            /// Unlike the other result classes, this one keeps its state in private fields rather
            /// than public auto-properties, and it is declared partial.
            /// </summary>
            private string _authorizationCode;
            private bool _authenticated;
            private string c43e01851cfae59afe6c0bb709b93914d;
            private bool cd3d74d648e3480075ef115ff1a7e44ad;
        }
    }
}
