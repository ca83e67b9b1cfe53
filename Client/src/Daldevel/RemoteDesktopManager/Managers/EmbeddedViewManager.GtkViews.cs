namespace Daldevel.RemoteDesktopManager.Managers
{
    using global::Client.Views.Controls;
    using global::Client.Views.Embedded;
    using Daldevel.RemoteDesktopManager.Properties;

    /// <summary>
    /// The GTK EmbeddedViewManager's tool views opened in the main notebook (templates, network scan,
    /// administration logs, application log), as static extension members; moved from the copies-group
    /// EmbeddedViewManager.2.cs (the administration logs from EmbeddedViewManager.cs, in the engine form its callers use).
    /// </summary>
    internal static class EmbeddedViewManagerGtkViews
    {
        private static EmbeddedTemplateOptionsView templateOptionsView;

        private static EmbeddedNetworkScanView networkScanView;

        private static EmbeddedLogFileView LogFileView { get; set; }

        private static EmbeddedAdministrationLogsView AdministrationLogsView { get => EmbeddedViewManager.AdministrationLogsView; set => EmbeddedViewManager.AdministrationLogsView = value; }

        private static void CloseEmbeddedLogsView()
        {
            EmbeddedViewManager.MainTabContainer?.Remove(LogFileView);
            LogFileView.Dispose();
            LogFileView = null;
        }

        extension(EmbeddedViewManager)
        {
            public static EmbeddedNetworkScanView NetworkScanView
            {
                get => networkScanView;
                set => networkScanView = value;
            }

            public static EmbeddedTemplateOptionsView TemplateOptionsView
            {
                get => templateOptionsView;
                set => templateOptionsView = value;
            }

            public static void FocusTemplateOptions()
            {
                int pageIndex;
                if (EmbeddedViewManager.TemplateOptionsView == null)
                {
                    EmbeddedViewManager.TemplateOptionsView = new EmbeddedTemplateOptionsView(ConnectionManager.DataSourceID);
                    var header = new TabHeader(UIResources.lblTemplates, ImageResources.RibbonTemplateSmall, true) { OnClose = EmbeddedViewManager.TemplateOptionsView.Close };
                    pageIndex = EmbeddedViewManager.MainTabContainer.AppendPage(EmbeddedViewManager.TemplateOptionsView, header);
                }
                else
                {
                    pageIndex = EmbeddedViewManager.MainTabContainer.PageNum(EmbeddedViewManager.TemplateOptionsView);
                }

                EmbeddedViewManager.MainTabContainer.CurrentPage = pageIndex;
            }

            public static void FocusNetworkScanView()
            {
                if (EmbeddedViewManager.NetworkScanView == null)
                {
                    EmbeddedViewManager.NetworkScanView = new EmbeddedNetworkScanView(true) { Visible = true };
                    var header = new TabHeader(UIResources.gbEmbeddedNetworkScan, ImageResources.RibbonImportNetworkScanSmall, true)
                    {
                        OnClose = () =>
                        {
                            EmbeddedViewManager.NetworkScanView.Disconnect();
                            EmbeddedViewManager.MainTabContainer?.Remove(EmbeddedViewManager.NetworkScanView);
                            EmbeddedViewManager.NetworkScanView.Dispose();
                            EmbeddedViewManager.NetworkScanView = null;
                        }
                    };
                    EmbeddedViewManager.NetworkScanView.Connect();
                    EmbeddedViewManager.MainTabContainer.CurrentPage = EmbeddedViewManager.MainTabContainer.AppendPage(EmbeddedViewManager.NetworkScanView, header);
                    return;
                }

                // Looks the page up by type, since the view may have been dragged elsewhere in the
                // notebook.
                foreach (var widget in EmbeddedViewManager.MainTabContainer.Children)
                {
                    if (widget is EmbeddedNetworkScanView networkScanView)
                    {
                        EmbeddedViewManager.MainTabContainer.CurrentPage = EmbeddedViewManager.MainTabContainer.PageNum(widget);
                        return;
                    }
                }
            }

            public static void FocusAdministrationLogs(ConnectionEngine engine)
            {
                if (AdministrationLogsView != null)
                {
                    EmbeddedViewManager.SelectPage(AdministrationLogsView);
                }
                else
                {
                    AdministrationLogsView = new EmbeddedAdministrationLogsView(engine)
                    {
                        Visible = true,
                    };
                    AdministrationLogsView.LoadEngine(EngineCurrencyManager.CurrentUIEngine);

                    var footer = new TabHeader(UIResources.lblAdministrationLogs, ImageResources.GetSvgSmallImage(SvgNames.AdministrationLog, ImagePaletteType.Neutral), true)
                    {
                        OnClose = () =>
                        {
                            EmbeddedViewManager.MainTabContainer?.Remove(AdministrationLogsView);
                            AdministrationLogsView.Dispose();
                            AdministrationLogsView = null;
                        },
                    };

                    var index = EmbeddedViewManager.MainTabContainer.AppendPage(AdministrationLogsView, footer);
                    EmbeddedViewManager.MainTabContainer.CurrentPage = index;
                }
            }

            public static void OpenEmbeddedLogView()
            {
                if (LogFileView != null)
                {
                    EmbeddedViewManager.SelectPage(LogFileView);
                    return;
                }

                LogFileView = new EmbeddedLogFileView { Visible = true };
                var header = new TabHeader(UIResources.butApplicationLogs, ImageResources.RibbonViewApplicationLogSmall, true) { OnClose = CloseEmbeddedLogsView };
                EmbeddedViewManager.MainTabContainer.InsertPage(LogFileView, header, position: 1);
                // Selects index 1 because the page was just inserted there.
                EmbeddedViewManager.MainTabContainer.CurrentPage = 1;
            }
        }
    }
}
