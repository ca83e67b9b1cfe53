/*
 * Holds the nib-connected halves of the partial classes: outlet properties and action methods for
 * the two view controllers, plus an empty hook for the view. Each ReleaseDesignerOutlets disposes
 * every outlet that is still set and nulls its property. This leaves later reads seeing null
 * rather than a disposed object, and a second call does nothing. RepositoryInfoViewController's
 * ChangeMasterPassword and ClearMasterPassword are declared here only as partial methods. Their
 * bodies sit in that controller's other half.
 */
namespace Daldevel.RemoteDesktopManager {
    public partial class RepositoryInfoViewController {
        [global::Foundation.OutletAttribute]
        private global::Client.HeaderView hvHeaderView { get; set; }
        
        [global::Foundation.OutletAttribute]
        private Daldevel.RemoteDesktopManager.RDMImagePicker imagePicker { get; set; }
        
        [global::Foundation.OutletAttribute]
        private global::AppKit.NSLayoutConstraint securityBoxHeight { get; set; }
        
        [global::Foundation.OutletAttribute]
        private global::AppKit.NSBox securityBoxTop { get; set; }
        
        /// <summary>
        /// The selector strings must match the actions wired in the nib, or the buttons will not
        /// reach these methods.
        /// </summary>
        [global::Foundation.ActionAttribute("ChangeMasterPassword:")]
        partial void ChangeMasterPassword(global::Foundation.NSObject sender);
        [global::Foundation.ActionAttribute("ClearMasterPassword:")]
        partial void ClearMasterPassword(global::Foundation.NSObject sender);
        
        void ReleaseDesignerOutlets() {
            if (this.hvHeaderView != null) {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }
            if (this.imagePicker != null) {
                this.imagePicker.Dispose();
                this.imagePicker = null;
            }
            if (this.securityBoxHeight != null) {
                this.securityBoxHeight.Dispose();
                this.securityBoxHeight = null;
            }
            if (this.securityBoxTop != null) {
                this.securityBoxTop.Dispose();
                this.securityBoxTop = null;
            }
        }
    }
    
    public partial class DeleteRepositoryConfirmationViewController {
        
        [global::Foundation.OutletAttribute]
        private global::Client.HeaderView headerView { get; set; }
        
        void ReleaseDesignerOutlets() {
            if (this.headerView != null) {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }
    }
    
    public partial class DeleteRepositoryConfirmationView {
        
        /// <summary>
        /// DeleteRepositoryConfirmationView has no outlets, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets() {
        }
    }
}
