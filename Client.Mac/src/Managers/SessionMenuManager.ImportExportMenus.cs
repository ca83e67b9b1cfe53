using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Wizard;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Views.Components;
using System.ComponentModel.DataAnnotations;
using Daldevel.RemoteDesktopManager.Wizard.RemoteDesktop;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.Utils;
using Client;

#if __MAC__
using Daldevel.RemoteDesktopManager.Updater;
using Client.Selectors;
using Client.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Wizard.WebBrowser;
using Core.Windows;
using Client.UserGuides;
using UIKit;
using Daldevel.RemoteDesktopManager.ImportAssistant;

#endif

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        private void InitImportExportMenus()
        {
            MnuImportGroup.Name = "MnuImportGroup"; MnuImportGroup.Text = UIResources.mnuImportGroup; MnuImportGroup.Command = new Command { Handler = emptySelector, Target = this }; MnuImportGroup.DropDownItems.AddRange(ImportMenus);

            MnuExportGroup.Name = "MnuExportGroup"; MnuExportGroup.Text = UIResources.mnuExportGroup; MnuExportGroup.Command = new Command { Handler = emptySelector, Target = this }; MnuExportGroup.DropDownItems.AddRange(ExportMenus);
            MnuImportConnection.Name = "MnuImportConnection"; MnuImportConnection.Text = UIResources.mnuImportConnection; MnuImportConnection.LargeImage = ApplicationManager.Descriptor.ApplicationLarge; MnuImportConnection.Command = new Command { Target = this, Handler = MnuImportConnection_Click };
            MnuImportRDP.Name = "MnuImportRDP"; MnuImportRDP.Text = UIResources.mnuImportRDP; MnuImportRDP.Command = new Command { Target = this, Handler = MnuImportRDP_Click };
#if __MAC__
            MnuExportRDPConnection.RibbonSmallImage = ImageResources.RibbonExportRDPSmall;
            MnuExportRDPConnection.RibbonLargeImage = ImageResources.RibbonExportRDPLarge;
#endif
            MnuExportRDPConnection.Name = "MnuExportRDPConnection"; MnuExportRDPConnection.Text = UIResources.mnuExportRDPConnection; MnuExportRDPConnection.Command = new Command { Target = this, Handler = MnuExportRDPConnection_Click };
#if __MAC__
            MnuExportRDMConnection.RibbonSmallImage = ImageResources.RibbonExportSmall;
            MnuExportRDMConnection.RibbonLargeImage = ImageResources.RibbonExportLarge;
#endif
            MnuExportRDMConnection.Name = "MnuExportRDMConnection"; MnuExportRDMConnection.Text = UIResources.mnuExportRDMConnection; MnuExportRDMConnection.Command = new Command { Target = this, Handler = MnuExportRDMConnection_Click };
            MnuImportComputers.Name = "MnuImportComputers"; MnuImportComputers.Text = UIResources.mnuImportComputersAssistant; MnuImportComputers.LargeImage = ApplicationManager.Descriptor.ApplicationLarge; MnuImportComputers.Command = new Command { Target = this, Handler = mnuImportComputers_Click };
            MnuImportSessionGenericCsv.Name = "MnuImportSessionGenericCsv"; MnuImportSessionGenericCsv.Text = UIResources.mnuImportSessionGenericCsv; MnuImportSessionGenericCsv.Command = new Command { Target = this, Handler = mnuImportSessionGenericCsv_Click };
            MnuImportGenericCsv.Name = "MnuImportGenericCsv"; MnuImportGenericCsv.Text = UIResources.mnuImportGenericCsv; MnuImportGenericCsv.Command = new Command { Target = this, Handler = mnuImportGenericCsv_Click };
            MnuImportLoginOnePasswordCsv.Name = "MnuImportLoginOnePasswordCsv"; MnuImportLoginOnePasswordCsv.Text = UIResources.mnuImportFromOnePasswordCsv; MnuImportLoginOnePasswordCsv.Command = new Command { Target = this, Handler = mnuImportLoginOnePasswordCsv_Click };
            MnuImportCsv.DropDownItems.AddRange(new IToolStripMenuItem[]
            {
                MnuImportSessionGenericCsv,
                MnuImportGenericCsv
            });
            MnuImportCsv.Name = "MnuImportCsv"; MnuImportCsv.Text = UIResources.mnuImportCSV; MnuImportCsv.Command = new Command { Target = this, Handler = emptySelector };

            MnuImportSessionFromOtherApplication.DropDownItems.AddRange(new IToolStripMenuItem[]
            {
                MnuImportFromCoRD,
                MnuImportFromJumpDesktop,
                MnuImportFromRDCM,
                MnuImportRDP,
                MnuImportFromRoyalTS,
                MnuImportFromVisionApp
            });
            MnuImportSessionFromOtherApplication.Name = "MnuImportSessionFromOtherApplication"; MnuImportSessionFromOtherApplication.Text = UIResources.mnuImportSessionFromOtherApplication; MnuImportSessionFromOtherApplication.Command = new Command { Target = this, Handler = emptySelector };

            MnuImportLoginFromOtherApplication.DropDownItems.AddRange(new IToolStripMenuItem[]
            {
                MnuImportLoginOnePasswordCsv
            });
            MnuImportLoginFromOtherApplication.Name = "MnuImportLoginFromOtherApplication"; MnuImportLoginFromOtherApplication.Text = UIResources.mnuImportLoginFromOtherApplication; MnuImportLoginFromOtherApplication.Command = new Command { Target = this, Handler = emptySelector };


            MnuImportFromCoRD.Name = "MnuImportFromCoRD"; MnuImportFromCoRD.Text = UIResources.mnuImportFromCoRD; MnuImportFromCoRD.Command = new Command { Handler = MnuImportFromCoRD_Click, Target = this };
            MnuImportFromJumpDesktop.Name = "MnuImportFromJumpDesktop"; MnuImportFromJumpDesktop.Text = UIResources.mnuImportFromJumpDesktop; MnuImportFromJumpDesktop.Command = new Command { Handler = MnuImportFromJumpDesktop_Click, Target = this };
            MnuImportFromRoyalTS.Name = "MnuImportFromRoyalTS"; MnuImportFromRoyalTS.Text = UIResources.mnuImportFromRoyalTS; MnuImportFromRoyalTS.Command = new Command { Target = this, Handler = mnuImportFromRoyalTS_Click };
            MnuImportFromRDCM.Name = "MnuImportFromRDCM"; MnuImportFromRDCM.Text = UIResources.mnuImportFromRDCM; MnuImportFromRDCM.Enabled = true; MnuImportFromRDCM.Command = new Command { Target = this, Handler = mnuImportFromRDCM_Click };
            MnuImportFromVisionApp.Name = "MnuImportFromVisionApp"; MnuImportFromVisionApp.Text = UIResources.mnuImportFromVisionApp; MnuImportFromVisionApp.Enabled = true; MnuImportFromVisionApp.Command = new Command { Target = this, Handler = mnuImportFromVisionApp_Click };

            MnuExportConnectionList.Name = "MnuExportConnectionList"; MnuExportConnectionList.Text = UIResources.mnuExportConnectionList; MnuExportConnectionList.Command = new Command { Target = this, Handler = mnuExportConnectionList_Click };
            MnuExportSpecial.Name = "MnuExportSpecial"; MnuExportSpecial.Text = UIResources.mnuExportSpecial;
            MnuExportSpecial.DropDownItems.AddRange(ExportSpecialMenus);

            MnuExportAllConnectionHtml.Name = "MnuExportAllConnectionHtml"; MnuExportAllConnectionHtml.Text = UIResources.mnuExportAllEntriesHtml; MnuExportAllConnectionHtml.Command = new Command { Target = this, Handler = MnuExportAllConnectionHtmlClick };
            MnuExportEntryHtml.Name = "MnuExportEntryHtml"; MnuExportEntryHtml.Text = UIResources.mnuExportSelectiontHtml; MnuExportEntryHtml.Command = new Command { Target = this, Handler = MnuExportEntryHtmlClick };
            MnuExportAllConnectionXml.Name = "MnuExportAllConnectionXml"; MnuExportAllConnectionXml.Text = UIResources.mnuExportAllEntriesXml; MnuExportAllConnectionXml.Command = new Command { Target = this, Handler = MnuExportAllConnectionXmlClick };
            MnuExportEntryXml.Name = "MnuExportEntryXml"; MnuExportEntryXml.Text = UIResources.mnuExportSelectiontXml; MnuExportEntryXml.Command = new Command { Target = this, Handler = MnuExportEntryXmlClick };
            MnuExportAllConnectionCsv.Name = "MnuExportAllConnectionCsv"; MnuExportAllConnectionCsv.Text = UIResources.mnuExportAllEntriesCsv; MnuExportAllConnectionCsv.Command = new Command { Target = this, Handler = MnuExportAllConnectionCsvClick };
            MnuExportEntryCsv.Name = "MnuExportEntryCsv"; MnuExportEntryCsv.Text = UIResources.mnuExportSelectiontCsv; MnuExportEntryCsv.Command = new Command { Target = this, Handler = MnuExportEntryCsvClick };
        }
#if __MAC__
        [Foundation.Export("MnuExportAllConnectionCsvClick:")]
        private void MnuExportAllConnectionCsvClick(Foundation.NSObject sender)
        {
            MnuExportAllConnectionCsvClick(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportAllConnectionCsvClick(object sender, EventArgs e)
        {
            if (DialogHelper.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries) != System.Windows.Forms.DialogResult.OK)
                return;

            if (PrivateConnectionManager.IsCurrent)
                ActionManager.ExportDataEntry(ConnectionExportType.Csv, PrivateConnectionManager.Connections, parentWindow: null);
            else
                ActionManager.ExportDataEntry(ConnectionExportType.Csv, ConnectionManager.Connections, parentWindow: null);
        }
#if __MAC__
[Foundation.Export("MnuExportAllConnectionHtmlClick:")]
        private void MnuExportAllConnectionHtmlClick(Foundation.NSObject sender)
        {
            MnuExportAllConnectionHtmlClick(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportAllConnectionHtmlClick(object sender, EventArgs e)
        {
            if (DialogHelper.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries) != System.Windows.Forms.DialogResult.OK)
                return;

            if (PrivateConnectionManager.IsCurrent)
                ActionManager.ExportDataEntry(ConnectionExportType.Html, PrivateConnectionManager.Connections, parentWindow: null);
            else
                ActionManager.ExportDataEntry(ConnectionExportType.Html, ConnectionManager.Connections, parentWindow: null);
        }
#if __MAC__
        [Foundation.Export("MnuExportAllConnectionXmlClick:")]
        private void MnuExportAllConnectionXmlClick(Foundation.NSObject sender)
        {
            MnuExportAllConnectionXmlClick(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportAllConnectionXmlClick(object sender, EventArgs e)
        {
            if (DialogHelper.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries) != System.Windows.Forms.DialogResult.OK)
                return;

            ActionManager.ExportAllConnections(true);
        }
#if __MAC__
        [Foundation.Export("MnuExportEntryCsvClick:")]
        private void MnuExportEntryCsvClick(Foundation.NSObject sender)
        {
            MnuExportEntryCsvClick(sender, EventArgs.Empty);
        }
#endif
        private void MnuExportEntryCsvClick(object sender, EventArgs e)
        {
            ActionManager.ExportDataEntry(ConnectionExportType.Csv, Source.CurrentConnections, parentWindow: null);
        }
#if __MAC__
        [Foundation.Export("MnuExportEntryHtmlClick:")]
        private void MnuExportEntryHtmlClick(Foundation.NSObject sender)
        {
            MnuExportEntryHtmlClick(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportEntryHtmlClick(object sender, EventArgs e)
        {
            ActionManager.ExportDataEntry(ConnectionExportType.Html, Source.CurrentConnections, parentWindow: null);
        }
#if __MAC__
[Foundation.Export("MnuExportEntryXmlClick:")]
        private void MnuExportEntryXmlClick(Foundation.NSObject sender)
        {
            MnuExportEntryXmlClick(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportEntryXmlClick(object sender, EventArgs e)
        {
            ActionManager.ExportCurrentConnections(Source, true);
        }
#if __MAC__
[Foundation.Export("MnuExportRDMConnection_Click:")]
        private void MnuExportRDMConnection_Click(Foundation.NSObject sender)
        {
            MnuExportRDMConnection_Click(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportRDMConnection_Click(object sender, EventArgs e)
        {
            ActionManager.ExportCurrentConnections(Source, false);
        }
#if __MAC__
[Foundation.Export("MnuExportRDPConnection_Click:")]
        private void MnuExportRDPConnection_Click(Foundation.NSObject sender)
        {
            MnuExportRDPConnection_Click(sender, EventArgs.Empty);
        }
#endif

        private void MnuExportRDPConnection_Click(object sender, EventArgs e)
        {
            Connection currentConnection = Source.CurrentConnection;
            if (currentConnection == null)
                return;

            currentConnection = VariableManager.ApplyVariables(false, false, currentConnection);

            DialogHelper.ShowSavePanel(new[] { "*.rdp" }, string.Empty, false, true, path =>
            {
                if (currentConnection.ConnectionType == ConnectionType.RDPConfigured)
                {
                    // The copy has new IDs.
                    Connection clone = currentConnection.Clone(false, true);

                    if (clone.Group != null)
                    {
                        clone.Group = null;
                    }

                    ImportExportManager.ExportToRDPFile(clone, path, OpenConnectionMode.Default);
                }
                else
                {
                    if (path.EndsWith(".rdp") == false)
                        path += ".rdp";

                    if (File.Exists(path))
                        File.Delete(path);

                    DialogHelper.ShowError(MsgResources.WarnNotWorkingMessageBox);
                }
            });
        }
#if __MAC__
[Foundation.Export("MnuImportConnection_Click:")]
        private void MnuImportConnection_Click(Foundation.NSObject sender)
        {
            MnuImportConnection_Click(sender, EventArgs.Empty);
        }
#endif

        private void MnuImportConnection_Click(object sender, EventArgs e)
        {
            DoImport(sender as IToolStripMenuItem);
        }
#if __MAC__
        [Foundation.Export("MnuImportFromCoRD_Click:")]
        private void MnuImportFromCoRD_Click(Foundation.NSObject sender)
        {
            MnuImportFromCoRD_Click(sender, EventArgs.Empty);
        }
#endif

        private void MnuImportFromCoRD_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                DialogHelper.ShowExpiredFeatureMessage();
                return;
            }

            DialogHelper.ShowOpenDirectoryPanel(false, true, sources =>
            {
                // The chosen folder's saved servers are RDP files.
                if (sources != null && sources.Length > 0)
                    SelectImportSessionList(null, Directory.GetFiles(sources[0], "*.rdp").Select(f => ImportExportManager.BuildRDPConnection(File.ReadAllText(f), true)).ToArray());
            });
        }
#if __MAC__
        [Foundation.Export("MnuImportFromJumpDesktop_Click:")]
        private void MnuImportFromJumpDesktop_Click(Foundation.NSObject sender)
        {
            MnuImportFromJumpDesktop_Click(null, EventArgs.Empty);
        }
#endif

        private void MnuImportFromJumpDesktop_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                DialogHelper.ShowExpiredFeatureMessage();
                return;
            }
            DialogHelper.ShowOpenPanel(FilterConsts.JUMPDESKTOP_FILTER, false, files =>
            {
                if (files != null && files.Length > 0)

                    DoImport(sender as IToolStripMenuItem, files[0]);
            }, true);
        }
#if __MAC__
[Foundation.Export("MnuImportRDP_Click:")]
        private void MnuImportRDP_Click(Foundation.NSObject sender)
        {
            MnuImportRDP_Click(sender, EventArgs.Empty);
        }
#endif

        private void MnuImportRDP_Click(object sender, EventArgs e)
        {
            DoImport(sender as IToolStripMenuItem, FilterConsts.RDP_FILTER);
        }

        private void SetControlStatesForImportExport(ConnectionControlStates states)
        {
            bool allowAdd = !RegistrationManager.SubscriptionExpired &&
                            ConnectionManager.IsReady &&
                            !FavoriteManager.IsCurrent &&
                            !SELROVIAConnectionManager.IsCurrent &&
                            !OpenedConnectionManager.IsCurrent &&
                            !OfflineManager.IsOffline &&
                            SecurityManager.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected) &&
                            (SecurityManager.CanImport || PrivateConnectionManager.IsCurrent) &&
                            (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

            allowAdd = allowAdd &&
                       (!PolicyManager.Policy.DisableImportInPrivateVault || !PrivateConnectionManager.IsCurrent) &&
                       ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);

            bool allowExport = ConnectionManager.IsReady &&
                               !ArrayUtils.IsNullOrEmpty(states.CurrentConnectionsWithGroups) &&
                               (SecurityManager.CanExport || PrivateConnectionManager.IsCurrent) &&
                               (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

            bool canCopy = PrivateConnectionManager.IsCurrent ||
                           (SecurityManager.CanViewPassword(states.CurrentConnection) && SecurityManager.EnableEdit(states.CurrentConnection));

            MnuClipboardCopy.Visible = true;
            MnuClipboardCopy.Enabled = allowExport && canCopy;

            MnuClipboardPaste.Visible = true;
            MnuClipboardPaste.Enabled = allowAdd;

            MnuImportGroup.Visible = true;
            MnuImportGroup.Enabled = allowAdd;
            MnuExportGroup.Visible = true;
            MnuExportGroup.Enabled = allowExport;
            MnuImportComputers.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportComputers.Enabled = allowAdd;

            MnuImportSessionFromOtherApplication.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportSessionFromOtherApplication.Enabled = allowAdd && !OfflineManager.IsOffline;
            MnuExportConnectionList.Visible = true;
            MnuExportConnectionList.Enabled = allowExport || OfflineManager.AllowExport;

            SepImportExport3.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportConnection.Visible = true;
            MnuImportConnection.Enabled = allowAdd;
            MnuImportRDP.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportRDP.Enabled = allowAdd;
            MnuImportSessionGenericCsv.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportSessionGenericCsv.Enabled = allowAdd;
            MnuImportGenericCsv.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuImportGenericCsv.Enabled = allowAdd;


            MnuExportRDPConnection.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuExportRDPConnection.Enabled = states.CurrentConnections.Length == 1 &&
                                             states.Connection != null &&
                                             states.Connection.ConnectionType == ConnectionType.RDPConfigured
                                            && allowExport;

            MnuExportRDMConnection.Visible = true;
            MnuExportRDMConnection.Enabled = states.CurrentConnectionsWithGroups.Length > 0 && allowExport;

            MnuExportSpecial.Visible = true;
            MnuExportSpecial.Enabled = ConnectionManager.IsReady;
            MnuExportAllConnectionHtml.Visible = true;
            MnuExportAllConnectionHtml.Enabled = allowExport;
            MnuExportEntryHtml.Visible = true;
            MnuExportEntryHtml.Enabled = allowExport;
            MnuExportAllConnectionXml.Visible = true;
            MnuExportAllConnectionXml.Enabled = MnuExportAllConnectionHtml.Enabled;
            MnuExportEntryXml.Visible = true;
            MnuExportEntryXml.Enabled = MnuExportEntryHtml.Enabled;
            MnuExportAllConnectionCsv.Visible = true;
            MnuExportAllConnectionCsv.Enabled = MnuExportAllConnectionHtml.Enabled;
            MnuExportEntryCsv.Visible = true;
            MnuExportEntryCsv.Enabled = MnuExportEntryHtml.Enabled;
        }

#if __MAC__
        [Foundation.Export("mnuExportConnectionList_Click:")]
        private void mnuExportConnectionList_Click(Foundation.NSObject sender)
        {
            mnuExportConnectionList_Click(sender, EventArgs.Empty);
        }
#endif
        private void mnuExportConnectionList_Click(object sender, EventArgs e)
        {
            if (DialogHelper.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries) != System.Windows.Forms.DialogResult.OK)
                return;

            ActionManager.ExportAllConnections(false);
        }
#if __MAC__
[Foundation.Export("mnuImportComputers_Click:")]
        private void mnuImportComputers_Click(Foundation.NSObject sender)
        {
            mnuImportComputers_Click(sender, EventArgs.Empty);
        }
#endif

        private void mnuImportComputers_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                DialogHelper.ShowExpiredFeatureMessage();
                return;
            }

            DialogHelper.RunSheetForController(new ImportAssistantViewController());
            UIService.RefreshView(true);
        }
#if __MAC__
        [Foundation.Export("mnuImportFromRDCM_Click:")]
        private void mnuImportFromRDCM_Click(Foundation.NSObject sender)
        {
            mnuImportFromRDCM_Click(sender, EventArgs.Empty);
        }
#endif

        private void mnuImportFromRDCM_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource.IsExpired)
            {
                DialogHelper.ShowExpiredFeatureMessage();
                return;
            }

            DialogHelper.ShowOpenPanel(FilterConsts.RDCM_FILTER, false, files =>
            {
                if (files != null && files.Length > 0)
                    DoImport(sender as IToolStripMenuItem, files[0]);
            }, true);
        }
#if __MAC__
[Foundation.Export("mnuImportFromVisionApp_Click:")]
        private void mnuImportFromVisionApp_Click(Foundation.NSObject sender)
        {
            mnuImportFromVisionApp_Click(sender, EventArgs.Empty);
        }
#endif
    }
}
