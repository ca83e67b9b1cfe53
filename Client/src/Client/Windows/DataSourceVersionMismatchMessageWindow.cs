/*
 * Fills in a dialog that warns when the app's version and the connected data source's version
 * differ in major or minor number, and shows an Update button only when the app is the older one.
 * Load chooses the message and sets the behind flag. SetControlStates must run after Load so the
 * button reflects that flag.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows
{
    public class DataSourceVersionMismatchMessageWindow : BaseModalDialog
    {
        [UI] private readonly CheckButton chkDontShowAgain = null;
        [UI] private readonly Label lblText = null;
        [UI] private readonly Button butUpdate = null;

        public DataSourceVersionMismatchMessageWindow() : base(GetCurrentScriptFilename())
        {
            Load();
            SetControlStates();
        }

        public bool DontShowAgain => chkDontShowAgain.Active;

        /// <summary>
        /// Set only by Load, when the app's major.minor is lower than the data source's; it decides
        /// whether the Update button is visible.
        /// </summary>
        private bool IsRDMVersionBehind { get; set; }

        private void Load()
        {
            // This default text is kept when the data source is neither of the types checked
            // below, when no version is available, or when major and minor match.
            var msg = MsgResources.WeRecommendUpdatingRDM;

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.Database)
            {
                if (ConnectionManager.DataSource is RDMSConnectionDataSource source)
                {
                    if (source.Context != null && source.Context?.DataSourceVersion != null)
                    {
                        // Only major and minor are compared, so build parts are ignored: server
                        // 3.2.7 with app 3.2.1 shows no mismatch, while server 3.2 with app 3.1
                        // counts the app as behind. new Version throws if either string is not a
                        // valid version.
                        var rdms = new Version(source.Context.DataSourceVersion);

                        var rdm = new Version(ApplicationManager.Version);
                        var rdmsMajorMinor = $"{rdms.Major}.{rdms.Minor}";
                        var rdmMajorMinor = $"{rdm.Major}.{rdm.Minor}";

                        if (rdms.Major != rdm.Major || rdms.Minor != rdm.Minor)
                        {
                            msg = string.Format(MsgResources.TheRDMSVersionXAndRDMVersionXAreMismatched, rdmsMajorMinor, rdmMajorMinor);
                            
                            if (rdm.Major < rdms.Major || (rdm.Major == rdms.Major && rdm.Minor < rdms.Minor))
                            {
                                msg += $" {MsgResources.WeRecommendUpdatingRDM}";
                                IsRDMVersionBehind = true;
                            }
                            else
                            {
                                // The app is newer than the server here, so a different
                                // recommendation is appended and the Update button stays hidden.
                                msg += $" {MsgResources.WeRecommendUpdatingBRAROVANOrDowngradingRDM}";
                            }
                        }
                    }
                }
            }

            if (ConnectionManager.DataSource.DataSourceType is DataSourceType.DaldevelHub or DataSourceType.DaldevelHubPreview or DataSourceType.DaldevelHubPersonal)
            {
                // The hub and personal hub types ask the manager for the version by data source
                // ID. The preview type uses an empty Version, which compares as 0.0.
                var hubVersion = ConnectionManager.DataSource.DataSourceType is DataSourceType.DaldevelHub or DataSourceType.DaldevelHubPersonal
                    ? DaldevelHubDataSourceManager.GetVersion(ConnectionManager.DataSource.ID)
                    : new Version();

                var rdm = new Version(ApplicationManager.Version);

                // If the manager returns a null version, the message set earlier is kept.
                if (hubVersion != null)
                {
                    var rdmSchemaMajorMinor = $"{hubVersion.Major}.{hubVersion.Minor}";
                    var rdmMajorMinor = $"{rdm.Major}.{rdm.Minor}";

                    if (hubVersion.Major != rdm.Major || hubVersion.Minor != rdm.Minor)
                    {
                        msg = string.Format(MsgResources.TheHubVersionXAndRDMVersionYAreMismatched, rdmSchemaMajorMinor, rdmMajorMinor);

                        if (rdm.Major < hubVersion.Major || (rdm.Major == hubVersion.Major && rdm.Minor < hubVersion.Minor))
                        {
                            msg += $" {MsgResources.WeRecommendUpdatingRDM}";
                            IsRDMVersionBehind = true;
                        }
                        else
                        {
                            // When the app is newer than the hub, the message says the data source
                            // is in read-only mode and no Update button is shown.
                            msg += $" {MsgResources.YourDatasourceIsInReadOnlyMode}";
                        }
                    }
                }
            }

            lblText.Text = msg;
        }

        private void SetControlStates()
        {
            butUpdate.Visible = IsRDMVersionBehind;
        }

        private void OnUpdate(object sender, EventArgs e)
        {
            ActionManager.CheckForUpdate(true);
        }
    }
}
