using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsCustomVariablesTabViewController")]
    partial class DataSourceSettingsCustomVariablesTabViewController
    {
        [Outlet]
        AppKit.NSArrayController acCustomVariables { get; set; }

        [Outlet]
        AppKit.NSTableView tvCustomVariables { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (acCustomVariables != null)
            {
                acCustomVariables.Dispose();
                acCustomVariables = null;
            }

            if (tvCustomVariables != null)
            {
                tvCustomVariables.Dispose();
                tvCustomVariables = null;
            }
        }
    }
}
