/*
 * A macOS view class registered under "SelectITGlueEntryView", with only the native-handle and
 * coder constructors passed to BaseView.
 */
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("SelectITGlueEntryView")]
    public class SelectITGlueEntryView : BaseView
    {
        public SelectITGlueEntryView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectITGlueEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
