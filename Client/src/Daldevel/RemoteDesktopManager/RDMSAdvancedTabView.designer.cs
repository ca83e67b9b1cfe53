namespace Daldevel.RemoteDesktopManager
{
    using Foundation;
    using System;
    using System.CodeDom.Compiler;

    [Register ("RDMSAdvancedTabView")]
    public class RDMSAdvancedTabView : Client.BaseView
    {
        public RDMSAdvancedTabView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public RDMSAdvancedTabView (NSCoder coder) : base (coder)
        {
        }
        
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
