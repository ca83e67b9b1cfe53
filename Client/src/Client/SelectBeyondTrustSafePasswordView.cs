using Foundation;
using ObjCRuntime;
using Client;

namespace Client
{
    /// <summary>
    /// Native view backing the BeyondTrust account picker, loaded from its XIB.
    /// </summary>
    [Register ("SelectBeyondTrustSafePasswordView")]
    public class SelectBeyondTrustSafePasswordView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SelectBeyondTrustSafePasswordView (NativeHandle handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SelectBeyondTrustSafePasswordView (NSCoder coder) : base (coder)
        {
        }
        
        #endregion
    }
}
