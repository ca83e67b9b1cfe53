namespace Daldevel.RemoteDesktopManager
{
    using Foundation;

    partial class ConnectionSecurityViewController
    {
        [Outlet]
        AppKit.NSArrayController acSecurity { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint gbGeneralHeight { get; set; }

        [Outlet]
        PermissionEditorView peAddInRoot { get; set; }

        [Outlet]
        PermissionEditorView peRoot { get; set; }

        [Outlet]
        AppKit.NSTabView tabView { get; set; }

        [Outlet]
        AppKit.NSTabView tabViewPermissions { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint timeBasedHeightConstraint { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpGeneral { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpPasswordComplexity { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpPermissions { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpRoot { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpSecurityGroup { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpSubPermissions { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (timeBasedHeightConstraint != null)
            {
                timeBasedHeightConstraint.Dispose();
                timeBasedHeightConstraint = null;
            }

            if (acSecurity != null)
            {
                acSecurity.Dispose();
                acSecurity = null;
            }

            if (gbGeneralHeight != null)
            {
                gbGeneralHeight.Dispose();
                gbGeneralHeight = null;
            }

            if (peAddInRoot != null)
            {
                peAddInRoot.Dispose();
                peAddInRoot = null;
            }

            if (peRoot != null)
            {
                peRoot.Dispose();
                peRoot = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (tabViewPermissions != null)
            {
                tabViewPermissions.Dispose();
                tabViewPermissions = null;
            }

            if (tpGeneral != null)
            {
                tpGeneral.Dispose();
                tpGeneral = null;
            }

            if (tpPasswordComplexity != null)
            {
                tpPasswordComplexity.Dispose();
                tpPasswordComplexity = null;
            }

            if (tpPermissions != null)
            {
                tpPermissions.Dispose();
                tpPermissions = null;
            }

            if (tpRoot != null)
            {
                tpRoot.Dispose();
                tpRoot = null;
            }

            if (tpSecurityGroup != null)
            {
                tpSecurityGroup.Dispose();
                tpSecurityGroup = null;
            }

            if (tpSubPermissions != null)
            {
                tpSubPermissions.Dispose();
                tpSubPermissions = null;
            }
        }
    }
}
