using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Backing view for the Proton Pass entry picker; it adds nothing to BaseView apart from the
    /// two native constructors.
    /// </summary>
    [Foundation.Register("SelectProtonPassEntryView")]
    public class SelectProtonPassEntryView : Client.BaseView
    {
        public SelectProtonPassEntryView (ObjCRuntime.NativeHandle handle) : base (handle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectProtonPassEntryView"/> class from a <see cref="NSCoder"/>.
        /// </summary>
        /// <param name="coder"><see cref="NSCoder"/> that references the serialized version of the class</param>
        [Export("initWithCoder:")]
        public SelectProtonPassEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
