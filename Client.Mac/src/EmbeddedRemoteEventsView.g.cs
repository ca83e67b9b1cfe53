namespace Daldevel.RemoteDesktopManager {
    using Foundation;
    using ObjCRuntime;
    using System;
    using System.CodeDom.Compiler;
    
    
    [Register ("EmbeddedRemoteEventsViewController")]
    public partial class EmbeddedRemoteEventsViewController {
        
        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }
        
        
        [Outlet]
        private AppKit.NSArrayController acEvents { get; set; }
        
        
        [Outlet]
        private AppKit.NSSplitView svSplitView { get; set; }
        
        
        [Outlet]
        private AppKit.NSTableView tvEvents { get; set; }
        
        
        [Outlet]
        private AppKit.NSMenu tvEventsMenu { get; set; }
        
        void ReleaseDesignerOutlets() {
            if (this.abActions != null) {
                this.abActions.Dispose ();
                this.abActions = null;
            }
            if (this.acEvents != null) {
                this.acEvents.Dispose ();
                this.acEvents = null;
            }
            if (this.svSplitView != null) {
                this.svSplitView.Dispose ();
                this.svSplitView = null;
            }
            if (this.tvEvents != null) {
                this.tvEvents.Dispose ();
                this.tvEvents = null;
            }
            if (this.tvEventsMenu != null) {
                this.tvEventsMenu.Dispose ();
                this.tvEventsMenu = null;
            }
        }
        
        [Action ("mnuCaseSensitiveClick:")]
        [GeneratedCode ("iOS Designer", "1.0")]
        partial void mnuCaseSensitiveClick(Foundation.NSObject sender);
    }
}
