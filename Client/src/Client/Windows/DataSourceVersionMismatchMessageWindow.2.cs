/*
 * Builds the text of a dialog that warns when the client's version and the data source server's
 * version differ. Load compares only the Major and Minor parts of the two versions, for RDMS data
 * sources and for the three hub data source types. It also records whether the client is the older
 * one, and SetControlStates then shows the update button only in that case. The constructor must
 * call Load before SetControlStates, because the button's visibility reads the flag that Load
 * sets.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    public class DataSourceVersionMismatchMessageWindow : BaseModalDialog
    {
        #region UI Controls

        [UI] private readonly CheckButton chkDontShowAgain;
        [UI] private readonly Label lblText;
        [UI] private readonly Button butUpdate;

        #endregion

        #region Constructors

        public DataSourceVersionMismatchMessageWindow() : base()
        {
            this.Load();
            this.SetControlStates();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read by the caller after the dialog closes to learn whether the check box was ticked.
        /// </summary>
        public bool DontShowAgain => this.chkDontShowAgain.Active;
        private bool IsRDMVersionBehind { get; set; }

        #endregion

        #region Methods

        private void Load()
        {
            // Default text. It is kept when the data source is neither RDMS nor a hub type, when
            // no server version is available, or when Major and Minor match.
            var text = MsgResources.WeRecommendUpdatingRDM;

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.Rdms)
            {
                if (ConnectionManager.DataSource is RDMSConnectionDataSource rdmsDataSource && rdmsDataSource.ServerVersion != null)
                {
                    // Both strings must parse as System.Version, whose constructor throws on a
                    // malformed string. Build and revision parts play no part below: server 5.2.10
                    // and client 5.2.3 count as matching.
                    var datasourceVersion = new Version(rdmsDataSource.ServerVersion);
                    var rdmVersion = new Version(ApplicationManager.Version);

                    var datasourceVersionNumber = datasourceVersion.Major + "." + datasourceVersion.Minor;
                    var rdmVersionNumber = rdmVersion.Major + "." + rdmVersion.Minor;

                    if (datasourceVersion.Major != rdmVersion.Major || datasourceVersion.Minor != rdmVersion.Minor)
                    {
                        text = string.Format(MsgResources.TheRDMSVersionXAndRDMVersionXAreMismatched, datasourceVersionNumber, rdmVersionNumber);
                        // && binds tighter than ||, so the client is behind when its Major is
                        // lower, or when the Majors are equal and its Minor is lower. For example,
                        // server 5.2 and client 5.1 count as behind, while server 5.1 and client
                        // 5.2 take the else branch.
                        if (rdmVersion.Major < datasourceVersion.Major || rdmVersion.Major == datasourceVersion.Major && rdmVersion.Minor < datasourceVersion.Minor)
                        {
                            text = text + ' ' + MsgResources.WeRecommendUpdatingRDM;
                            this.IsRDMVersionBehind = true;
                        }
                        else
                        {
                            text = text + ' ' + MsgResources.WeRecommendUpdatingBRAROVANOrDowngradingRDM;
                        }
                    }
                }
            }
            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelHub || ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelHubPersonalLegacy || ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelHubBusiness)
            {

                Version hubDataSourceVersionTemp;

                switch (ConnectionManager.DataSource.DataSourceType)
                {
                    case DataSourceType.DaldevelHub:
                    case DataSourceType.DaldevelHubBusiness:
                        // Hub and hub business versions come from the manager by data source ID;
                        // the personal legacy type uses that manager's single ServerVersion.
                        hubDataSourceVersionTemp = DaldevelHubDataSourceManager.GetVersion(ConnectionManager.DataSource.ID);
                        break;
                    case DataSourceType.DaldevelHubPersonalLegacy:
                        hubDataSourceVersionTemp = DaldevelHubPersonalLegacyDataSourceManager.ServerVersion;
                        break;
                    default:
                        hubDataSourceVersionTemp = new Version();
                        break;
                }

                var hubDataSourceVersion = hubDataSourceVersionTemp;
                var rdmVersion = new Version(ApplicationManager.Version);

                // A null hub version leaves the default text in place and the behind flag false.
                if (hubDataSourceVersion != null)
                {
                    var datasourceVersionNumber = hubDataSourceVersion.Major + "." + hubDataSourceVersion.Minor;
                    var rdmVersionNumber = rdmVersion.Major + "." + rdmVersion.Minor;

                    if (hubDataSourceVersion.Major != rdmVersion.Major || hubDataSourceVersion.Minor != rdmVersion.Minor)
                    {
                        text = string.Format(MsgResources.TheHubVersionXAndRDMVersionYAreMismatched, datasourceVersionNumber, rdmVersionNumber);
                        if (rdmVersion.Major < hubDataSourceVersion.Major || rdmVersion.Major == hubDataSourceVersion.Major && rdmVersion.Minor < hubDataSourceVersion.Minor)
                        {
                            text = text + ' ' + MsgResources.WeRecommendUpdatingRDM;
                            this.IsRDMVersionBehind = true;
                        }
                        else
                        {
                            // When the client is newer than the hub, the added sentence says the
                            // data source is in read-only mode instead of recommending an update.
                            text = text + ' ' + MsgResources.YourDatasourceIsInReadOnlyMode;
                        }
                    }
                }
            }

            this.lblText.Text = text;
        }

        private void SetControlStates()
        {
            // Shows the update button only when Load found the client older than the server.
            this.butUpdate.Visible = this.IsRDMVersionBehind;
        }

        #endregion


        #region Events Delegates

        private void OnUpdate(object sender, EventArgs e)
        {
            ActionManager.CheckForUpdate(true);
        }

        #endregion
    }
}
