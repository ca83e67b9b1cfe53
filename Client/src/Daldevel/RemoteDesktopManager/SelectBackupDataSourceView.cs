/*
 * Native view class for the select-backup-data-source dialog; it only passes its handle and coder
 * constructors through to BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register ("SelectBackupDataSourceView")]
    public class SelectBackupDataSourceView : Client.BaseView
    {
        public SelectBackupDataSourceView (ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Foundation.Export ("initWithCoder:")]
        public SelectBackupDataSourceView (Foundation.NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
