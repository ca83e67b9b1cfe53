using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class ImportGenericCsvViewController
    {
        [Outlet]
        AppKit.NSTextField customDelimiterOutlet { get; set; }

        [Outlet]
        AppKit.NSArrayController databaseArrayController { get; set; }

        [Outlet]
        AppKit.NSTabViewItem databaseTab { get; set; }

        [Outlet]
        AppKit.NSTableView databaseTableView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem delimiterTab { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSArrayController localArrayController { get; set; }

        [Outlet]
        AppKit.NSTabViewItem localTab { get; set; }

        [Outlet]
        AppKit.NSTableView localTableVIew { get; set; }

        [Outlet]
        AppKit.NSScrollView mappingScrollView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem mappingsTab { get; set; }

        [Outlet]
        AppKit.NSView mappingView { get; set; }

        [Outlet]
        AppKit.NSArrayController previewArrayController { get; set; }

        [Outlet]
        AppKit.NSTableView previewTableView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem sourceTab { get; set; }

        [Outlet]
        AppKit.NSTabView tabView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem templateTab { get; set; }

        [Outlet]
        AppKit.NSTabView templateTabView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (customDelimiterOutlet != null)
            {
                customDelimiterOutlet.Dispose();
                customDelimiterOutlet = null;
            }

            if (databaseArrayController != null)
            {
                databaseArrayController.Dispose();
                databaseArrayController = null;
            }

            if (databaseTab != null)
            {
                databaseTab.Dispose();
                databaseTab = null;
            }

            if (databaseTableView != null)
            {
                databaseTableView.Dispose();
                databaseTableView = null;
            }

            if (delimiterTab != null)
            {
                delimiterTab.Dispose();
                delimiterTab = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (localArrayController != null)
            {
                localArrayController.Dispose();
                localArrayController = null;
            }

            if (localTab != null)
            {
                localTab.Dispose();
                localTab = null;
            }

            if (localTableVIew != null)
            {
                localTableVIew.Dispose();
                localTableVIew = null;
            }

            if (mappingScrollView != null)
            {
                mappingScrollView.Dispose();
                mappingScrollView = null;
            }

            if (mappingsTab != null)
            {
                mappingsTab.Dispose();
                mappingsTab = null;
            }

            if (mappingView != null)
            {
                mappingView.Dispose();
                mappingView = null;
            }

            if (previewArrayController != null)
            {
                previewArrayController.Dispose();
                previewArrayController = null;
            }

            if (previewTableView != null)
            {
                previewTableView.Dispose();
                previewTableView = null;
            }

            if (sourceTab != null)
            {
                sourceTab.Dispose();
                sourceTab = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (templateTab != null)
            {
                templateTab.Dispose();
                templateTab = null;
            }

            if (templateTabView != null)
            {
                templateTabView.Dispose();
                templateTabView = null;
            }
        }
    }
}
