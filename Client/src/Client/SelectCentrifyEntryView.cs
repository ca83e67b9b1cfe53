using Foundation;
using ObjCRuntime;
using Client;

namespace Client
{
    /// <summary>
    /// Native view for the Centrify entry picker, loaded from its XIB.
    /// </summary>
    [Register ("SelectCentrifyEntryView")]
    public class SelectCentrifyEntryView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SelectCentrifyEntryView (NativeHandle handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SelectCentrifyEntryView (NSCoder coder) : base (coder)
        {
        }
        
        #endregion
    }
}
