/*
 * Sets up the session menu's tools, tree-view, view, VPN and import/export buttons. Each Init
 * method gives every button an icon name, a Name string, a caption from the resource classes and,
 * for most buttons, an ActionState from ActionStateManager. Parent buttons receive DropDownItems,
 * an array of lists in which each list is one group of the parent's drop-down.
 * InitImportExportMenus fills the import and export parents from three virtual properties that
 * build those groupings, and the special-export and other-application buttons carry submenus of
 * their own. GetText formats the captions of importers that take files from other tools.
 */
using Client;
using Client.Services;
using Client.Utils;
using Client.ViewInterfaces;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Base;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helper;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.RemoteDesktopManager.Views;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Builds the diagnostics drop-down under MnuToolsGroup. When
        /// ApplicationManager.IsRemoteDesktopManager is false it returns at once, so neither the
        /// group nor any of its five children is configured by this call.
        /// </summary>
        private void InitToolMenus()
        {
            if (!ApplicationManager.IsRemoteDesktopManager) return;

            MnuToolsGroup.Name = "MnuToolsGroup";
            MnuToolsGroup.Text = UIResources.mnuToolsGroup;
            MnuToolsGroup.ActionState = ActionStateManager.ToolsGroupState;

            // Four groups are created. Only the third holds buttons (continuous ping, ping, online
            // check, trace route and TLS diagnostics, in that order); the other three start empty.
            // Adding or removing a list changes the index at which these items sit.
            MnuToolsGroup.DropDownItems = new List<ControlActionButton>[]{
                new List<ControlActionButton>(),
                new List<ControlActionButton>(),
                new List<ControlActionButton>() { MnuContinuousPingConnection, MnuPingConnection, MnuCheckIsOnline,  MnuTraceRouteConnection, MnuTlsDiagnostics },
                new List<ControlActionButton>()
            };


            // Each item is configured with the same four properties: icon name, Name string,
            // localized caption and the ActionState that supplies its command.
            MnuPingConnection.SvgName = SvgNames.Ping;
            MnuPingConnection.Name = "MnuPingConnection";
            MnuPingConnection.Text = StaticResources.Ping;
            MnuPingConnection.ActionState = ActionStateManager.PingConnectionState;

            MnuCheckIsOnline.SvgName = SvgNames.CheckIsOnline;
            MnuCheckIsOnline.Name = "MnuCheckIsOnline";
            MnuCheckIsOnline.Text = UIResources.lblCheckIsOnline;
            MnuCheckIsOnline.ActionState = ActionStateManager.CheckIsOnlineState;

            MnuContinuousPingConnection.SvgName = SvgNames.PingContinuously;
            MnuContinuousPingConnection.Name = "MnuContinuousPingConnection";
            MnuContinuousPingConnection.Text = UIResources.mnuContinuousPingConnection;
            MnuContinuousPingConnection.ActionState = ActionStateManager.ContinuousPingConnectionState;

            MnuTraceRouteConnection.SvgName = SvgNames.TraceRoute;
            MnuTraceRouteConnection.Name = "MnuTraceRouteConnection";

            MnuTraceRouteConnection.Text = UIResources.mnuTraceRouteConnection;
            MnuTraceRouteConnection.ActionState = ActionStateManager.TraceRouteConnectionState;

            MnuTlsDiagnostics.SvgName = SvgNames.Certificate;
            MnuTlsDiagnostics.Name = "MnuTlsDiagnostics";
            MnuTlsDiagnostics.Text = UIResources.mnuTlsDiagnostic;
            MnuTlsDiagnostics.ActionState = ActionStateManager.TlsDiagnosticsState;
        }

        /// <summary>
        /// Only configures the expand-all and collapse-all buttons. No drop-down or grouping is
        /// assigned here, so where they appear is decided elsewhere.
        /// </summary>
        private void InitTreeViewMenus()
        {
            MnuExpandAll.SvgName = SvgNames.ExpandAll;
            MnuExpandAll.Name = "MnuExpandAll";
            MnuExpandAll.Text = UIResources.lblExpandAll;
            MnuExpandAll.ActionState = ActionStateManager.ExpandAllState;

            MnuCollapseAll.SvgName = SvgNames.CollapseAll;
            MnuCollapseAll.Name = "MnuCollapseAll";
            MnuCollapseAll.Text = UIResources.lblCollapseAll;
            MnuCollapseAll.ActionState = ActionStateManager.CollapseAllState;
        }

        /// <summary>
        /// Configures the View parent and its six child items. The parent receives its own
        /// ActionState but is also marked with CanExecute set to false.
        /// </summary>
        private void InitViewMenus()
        {
            MnuView.Name = "MnuView";
            MnuView.Text = UIResources.lblView;
            MnuView.ActionState = ActionStateManager.ViewState;
            // Only the parent's flag is set. Each child below gets its own ActionState and is not
            // changed by this assignment.
            MnuView.CanExecute = false;

            // Two groups are created: the six view items in the first, in the order shown, and an
            // empty second group.
            MnuView.DropDownItems = new List<ControlActionButton>[] {
                new List<ControlActionButton>()
                {
                    MnuViewConnection,
                    MnuViewDocumentation,
                    MnuViewConnectionHistory,
                    MnuViewSessionLog,
                    MnuViewPasswordHistory,
                    MnuViewConnectionRecording,
                },
                new List<ControlActionButton>()
            };

            #region Command Menu

            // MnuDocumentView is configured in this method but is not one of the MnuView drop-down
            // items above. Its Name string is "MnuViewDocument".
            MnuDocumentView.SvgName = SvgNames.View;
            MnuDocumentView.Name = "MnuViewDocument";
            MnuDocumentView.ActionState = ActionStateManager.ViewDocumentState;
            MnuDocumentView.Text = UIResources.lblView;

            MnuViewPasswordHistory.SvgName = SvgNames.PasswordHistory;
            MnuViewPasswordHistory.Name = "MnuViewPasswordHistory";
            MnuViewPasswordHistory.ActionState = ActionStateManager.ViewPasswordHistoryState;
            MnuViewPasswordHistory.Text = UIResources.mnuViewPasswordHistory;

            MnuViewConnectionHistory.SvgName = SvgNames.EntryHistory;
            MnuViewConnectionHistory.Name = "MnuViewConnectionHistory";
            MnuViewConnectionHistory.Text = UIResources.mnuViewConnectionHistory;
            MnuViewConnectionHistory.ActionState = ActionStateManager.ViewConnectionHistoryState;

            MnuViewDocumentation.SvgName = SvgNames.Documentation;
            MnuViewDocumentation.Name = "MnuViewDocumentation";
            MnuViewDocumentation.ActionState = ActionStateManager.ViewHandbook;
            MnuViewDocumentation.Text = UIResources.mnuViewHandbook;

            MnuViewSessionLog.SvgName = SvgNames.SharedLog;
            MnuViewSessionLog.Name = "MnuViewSessionLog";
            // The session log item is given the same ActionStateManager.ViewConnectionHistoryState
            // as the connection history item. Any change to that state therefore applies to both.
            MnuViewSessionLog.ActionState = ActionStateManager.ViewConnectionHistoryState;
            MnuViewSessionLog.Text = UIResources.mnuViewSessionLog;

            MnuViewConnectionRecording.SvgName = SvgNames.SessionRecording;
            MnuViewConnectionRecording.Name = "MnuViewConnectionRecording";
            MnuViewConnectionRecording.ActionState = ActionStateManager.ViewConnectionRecordingState;
            MnuViewConnectionRecording.Text = UIResources.mnuViewConnectionRecording;

            #endregion Command Menu
        }

        /// <summary>
        /// The VPN parent gets an icon, a Name and a caption but no ActionState in this method. Its
        /// single group lists the open-without-VPN, open-VPN and close-VPN items.
        /// </summary>
        private void InitVPNMenus()
        {
            MnuVPN.SvgName = SvgNames.VPN;
            MnuVPN.Name = "MnuVPN";
            MnuVPN.Text = StaticResources.VPN;

            MnuVPN.DropDownItems = new List<ControlActionButton>[]{
                new List<ControlActionButton>()
                {
                    MnuOpenNoVPN,
                    MnuVPNOpen,
                    MnuVPNClose
                }
            };

            MnuOpenNoVPN.SvgName = SvgNames.VPNNo;
            MnuOpenNoVPN.Name = "MnuOpenNoVPN";
            MnuOpenNoVPN.Text = UIResources.mnuOpenNoVPN;
            MnuOpenNoVPN.ActionState = ActionStateManager.OpenWithoutVPNState;

            MnuVPNOpen.SvgName = SvgNames.VPNOpen;
            MnuVPNOpen.Name = "MnuVPNOpen";
            MnuVPNOpen.Text = UIResources.mnuVPNOpen;
            MnuVPNOpen.ActionState = ActionStateManager.OpenVPNState;

            MnuVPNClose.SvgName = SvgNames.VPNClose;
            MnuVPNClose.Name = "MnuVPNClose";
            MnuVPNClose.Text = UIResources.mnuVPNClose;
            MnuVPNClose.ActionState = ActionStateManager.CloseVPNState;
        }

        /// <summary>
        /// Expression-bodied and virtual, so every read builds a new array of new lists, and a
        /// derived class can override the grouping. The first group holds the selection and
        /// full-list exports in native and JSON form, the second the RDP export, and the third the
        /// special-export button that opens its own submenu.
        /// </summary>
        public virtual List<ControlActionButton>[] ExportMenus => new List<ControlActionButton>[]
        {
            new List<ControlActionButton>(){
                MnuExportRDMConnection,
                MnuExportConnectionList,
                MnuExportRDMConnectionJson,
                MnuExportConnectionListJson
            },
            new List<ControlActionButton>(){
                MnuExportRDPConnection
            },
            new List<ControlActionButton>(){
                MnuExportSpecial
            }
        };

        /// <summary>
        /// Becomes the submenu of MnuExportSpecial. The groups are: selection exports as CSV, HTML
        /// and XML; the same three formats for all connections; and Markdown documentation for the
        /// selection and for all connections.
        /// </summary>
        public virtual List<ControlActionButton>[] ExportSpecialMenus => new List<ControlActionButton>[]
        {
            new List<ControlActionButton>(){
                MnuExportEntryCsv,
                MnuExportEntryHtml,
                MnuExportEntryXml,
            },
            new List<ControlActionButton>(){
                MnuExportAllConnectionCsv,
                MnuExportAllConnectionHtml,
                MnuExportAllConnectionXml
            },
            new List<ControlActionButton>(){
                MnuExportEntryDocumentation,
                MnuExportAllConnectionsDocumentation
            }
        };

        /// <summary>
        /// The first group holds native import, JSON import and network scan. The second holds the
        /// generic CSV import. The third holds the parent of the other-application importers, whose
        /// own submenu is assigned in InitImportExportMenus.
        /// </summary>
        public virtual List<ControlActionButton>[] ImportMenus => new List<ControlActionButton>[]
        {
            new List<ControlActionButton>()
            {
                MnuImportConnection,
                MnuImportConnectionJson,
                MnuImportNetworkScan
            },
            new List<ControlActionButton>()
            {
                MnuImportSessionGenericCsv
            },
            new List<ControlActionButton>()
            {
                MnuImportSessionFromOtherApplication
            }
        };

        /// <summary>
        /// Reads ImportMenus and ExportMenus once and stores the resulting arrays on the group
        /// buttons, then configures every child item. An override of those properties takes effect
        /// only at the point this method reads them.
        /// </summary>
        private void InitImportExportMenus()
        {
            MnuImportGroup.Name = "mnuImportGroup";
            MnuImportGroup.Text = UIResources.lblImport;
            MnuImportGroup.ActionState = ActionStateManager.ImportState;
            MnuImportGroup.DropDownItems = ImportMenus;

            MnuExportGroup.Name = "mnuExportGroup";
            MnuExportGroup.Text = UIResources.mnuExportGroup;
            MnuExportGroup.ActionState = ActionStateManager.ExportState;
            MnuExportGroup.DropDownItems = ExportMenus;

            #region Import Section

            MnuImportConnection.Name = "MnuImportConnection";
            // The "..." suffix is appended here in code to the resource caption. Most import and
            // export items follow this pattern, while the network scan item and the two group
            // parents do not.
            MnuImportConnection.Text = UIResources.mnuImportConnection + "...";
            MnuImportConnection.SvgName = SvgNames.RDM;
            MnuImportConnection.ActionState = ActionStateManager.ImportConnectionState;

            MnuImportConnectionJson.Name = "MnuImportConnectionJson";
            MnuImportConnectionJson.Text = UIResources.mnuImportConnectionJson + "...";
            MnuImportConnectionJson.SvgName = SvgNames.ImportJSON;
            MnuImportConnectionJson.ActionState = ActionStateManager.ImportJsonState;

            // MnuImportRDP is configured in this section but is listed in the other-application
            // submenu below, not in ImportMenus.
            MnuImportRDP.SvgName = SvgNames.RDP;
            MnuImportRDP.Name = "MnuImportRDP";
            MnuImportRDP.Text = UIResources.mnuImportRDP + "...";
            MnuImportRDP.ActionState = ActionStateManager.ImportRDPState;

            #endregion Import Section

            #region Export Section

            MnuExportRDPConnection.SvgName = SvgNames.ExportRDP;
            MnuExportRDPConnection.Name = "MnuExportRDPConnection";
            MnuExportRDPConnection.Text = UIResources.mnuExportRDPConnection + "...";
            MnuExportRDPConnection.ActionState = ActionStateManager.ExportRDPState;

            MnuExportRDMConnection.SvgName = SvgNames.Export;
            MnuExportRDMConnection.Name = "MnuExportRDMConnection";
            MnuExportRDMConnection.Text = UIResources.mnuExportRDMConnection + "...";
            MnuExportRDMConnection.ActionState = ActionStateManager.ExportSelectionState;

            MnuExportRDMConnectionJson.SvgName = SvgNames.ExportJSON;
            MnuExportRDMConnectionJson.Name = "MnuExportRDMConnectionJson";
            MnuExportRDMConnectionJson.Text = UIResources.mnuExportSelectionJson + "...";
            MnuExportRDMConnectionJson.ActionState = ActionStateManager.ExportRDMConnectionJsonState;

            // The network scan item sits in the export section but belongs to the first
            // ImportMenus group. Unlike most neighbouring items, its caption gets no "..." suffix.
            MnuImportNetworkScan.SvgName = SvgNames.ImportNetworkScan;
            MnuImportNetworkScan.Name = "MnuImportNetworkScan";
            MnuImportNetworkScan.Text = UIResources.mnuImportNetworkScan;
            MnuImportNetworkScan.ActionState = ActionStateManager.ImportNetworkScanState;



            MnuImportSessionGenericCsv.SvgName = SvgNames.Import;
            MnuImportSessionGenericCsv.Name = "mnuImportSessionGenericCsv";
            MnuImportSessionGenericCsv.Text = UIResources.mnuImportSessionGenericCsv + "...";
            MnuImportSessionGenericCsv.ActionState = ActionStateManager.ImportFromCSVState;

            // Nested submenu of six importers for other tools' files, including the RDP importer
            // configured above. It forms a single group in the order shown.
            MnuImportSessionFromOtherApplication.DropDownItems = new List<ControlActionButton>[]
            {
                new List<ControlActionButton>()
                {
                    MnuImportFromAsbru,
                    MnuImportFromRDCM,
                    MnuImportRDP,
                    MnuImportFromRoyalTS,
                    MnuImportFromRemmina,
                    MnuImportFromSSHConfigFile,
                }
            };

            MnuImportSessionFromOtherApplication.Name = "mnuImportSessionFromOtherApplication";
            MnuImportSessionFromOtherApplication.Text = UIResources.mnuImportSessionFromOtherApplication + "...";
            // This item uses no ActionStateManager state. It gets a fresh ActionState whose
            // Command is an empty lambda over the engine and connection source, so invoking the
            // parent itself runs nothing. The import work is attached to the child items' states.
            MnuImportSessionFromOtherApplication.ActionState = new ActionState
            {
                Command = (ConnectionEngine c, IConnectionSource o) => { }
            };

            MnuImportFromAsbru.Name = "mnuImportFromAsbru";
            // GetText wraps the extension in parentheses and adds "...". For example, a caption
            // "Name" with ".yml" becomes "Name (.yml)...". This item and the Remmina item are
            // given no SvgName here.
            MnuImportFromAsbru.Text = GetText(StaticResources.AsbruConnectionManager, ".yml");
            MnuImportFromAsbru.ActionState = ActionStateManager.ImportFromAsbruState;


            MnuImportFromRoyalTS.SvgName = SvgNames.RoyalTS;
            MnuImportFromRoyalTS.Name = "mnuImportFromRoyalTS";
            // Several extensions are passed as one string, so the caption reads "Name (.rts,
            // .rtsx, .rtsz)..." for a resource text "Name".
            MnuImportFromRoyalTS.Text = GetText(StaticResources.RoyalTS, ".rts, .rtsx, .rtsz");
            MnuImportFromRoyalTS.ActionState = ActionStateManager.ImportFromRoyalTSState;

            MnuImportFromRDCM.SvgName = SvgNames.RDCM;
            MnuImportFromRDCM.Name = "mnuImportFromRDCM";
            MnuImportFromRDCM.Text = GetText(StaticResources.RDCMan, ".rdg");
            MnuImportFromRDCM.ActionState = ActionStateManager.ImportFromRDCMState;

            MnuImportFromRemmina.Name = "mnuImportFromRemmina";
            MnuImportFromRemmina.Text = GetText(StaticResources.Remmina, ".remmina");
            MnuImportFromRemmina.ActionState = ActionStateManager.ImportRemminaState;

            MnuImportFromSSHConfigFile.SvgName = SvgNames.Ssh;
            MnuImportFromSSHConfigFile.Name = "mnuImportFromSSHConfigFile";
            MnuImportFromSSHConfigFile.Text = UIResources.mnuImportFromSSHConfigFile + "...";
            MnuImportFromSSHConfigFile.ActionState = ActionStateManager.ImportFromSSHConfigFileState;

            MnuExportConnectionList.SvgName = SvgNames.RDM;
            MnuExportConnectionList.Name = "MnuExportConnectionList";
            MnuExportConnectionList.Text = UIResources.mnuExportVaultConnectionList + "...";
            MnuExportConnectionList.ActionState = ActionStateManager.ExportAllConnectionsState;

            MnuExportConnectionListJson.SvgName = SvgNames.ExportJSON;
            MnuExportConnectionListJson.Name = "MnuExportConnectionListJson";
            MnuExportConnectionListJson.Text = UIResources.mnuExportVaultJson + "...";
            MnuExportConnectionListJson.ActionState = ActionStateManager.ExportConnectionListJsonState;

            // The special-export parent gets no icon and no ActionState. Its drop-down is the
            // array read once from ExportSpecialMenus. Because it appears in the third ExportMenus
            // group, it forms a submenu inside the export menu.
            MnuExportSpecial.Name = "MnuExportSpecial";
            MnuExportSpecial.Text = UIResources.gbExportSpecial;
            MnuExportSpecial.DropDownItems = ExportSpecialMenus;

            MnuExportAllConnectionHtml.SvgName = SvgNames.ExportHtml;
            MnuExportAllConnectionHtml.Name = "MnuExportAllConnectionHtml";
            MnuExportAllConnectionHtml.Text = UIResources.mnuExportVaultHtml + "...";
            MnuExportAllConnectionHtml.ActionState = ActionStateManager.ExportAllConnectionsHtmlState;

            MnuExportEntryHtml.SvgName = SvgNames.ExportHtml;
            MnuExportEntryHtml.Name = "MnuExportEntryHtml";
            MnuExportEntryHtml.Text = UIResources.mnuExportSelectiontHtml + "...";
            MnuExportEntryHtml.ActionState = ActionStateManager.ExportSelectionHtmlState;

            MnuExportAllConnectionXml.SvgName = SvgNames.ExportXml;
            MnuExportAllConnectionXml.Name = "MnuExportAllConnectionXml";
            MnuExportAllConnectionXml.Text = UIResources.mnuExportVaultXml + "...";
            MnuExportAllConnectionXml.ActionState = ActionStateManager.ExportAllConnectionsXmlState;

            MnuExportEntryXml.SvgName = SvgNames.ExportXml;
            MnuExportEntryXml.Name = "MnuExportEntryXml";
            MnuExportEntryXml.Text = UIResources.mnuExportSelectiontXml + "...";
            MnuExportEntryXml.ActionState = ActionStateManager.ExportSelectionXmlState;

            MnuExportAllConnectionCsv.SvgName = SvgNames.ExportCsv;
            MnuExportAllConnectionCsv.Name = "MnuExportAllConnectionCsv";
            MnuExportAllConnectionCsv.Text = UIResources.mnuExportVaultCsv + "...";
            MnuExportAllConnectionCsv.ActionState = ActionStateManager.ExportAllConnectionsCsvState;

            MnuExportEntryCsv.SvgName = SvgNames.ExportCsv;
            MnuExportEntryCsv.Name = "MnuExportEntryCsv";
            MnuExportEntryCsv.Text = UIResources.mnuExportSelectiontCsv + "...";
            MnuExportEntryCsv.ActionState = ActionStateManager.ExportSelectionCsvState;

            MnuExportAllConnectionsDocumentation.SvgName = SvgNames.ExportMD;
            MnuExportAllConnectionsDocumentation.Name = "MnuExportAllConnectionsDocumentation";
            MnuExportAllConnectionsDocumentation.Text = UIResources.mnuExportVaultDocumentationMarkdown + "...";
            MnuExportAllConnectionsDocumentation.ActionState = ActionStateManager.ExportAllConnectionMdState;

            MnuExportEntryDocumentation.SvgName = SvgNames.ExportMD;
            MnuExportEntryDocumentation.Name = "MnuExportEntryDocumentation";
            MnuExportEntryDocumentation.Text = UIResources.mnuExportSelectiontDocumentationMarkdown + "...";
            MnuExportEntryDocumentation.ActionState = ActionStateManager.ExportSelectionMdState;


            #endregion
        }

        /// <summary>
        /// Static and touches no instance state. A non-empty extension is appended in parentheses
        /// after a space, then "..." is always added. For example, ("Name", ".rdg") returns "Name
        /// (.rdg)...", while an omitted, null or empty extension returns "Name...".
        /// </summary>
        private static string GetText(string text, string extension = "")
        {
            if (!string.IsNullOrEmpty(extension))
            {
                text = $"{text} ({extension})";
            }
            return text + "...";
        }
    }
}
