/*
 * Declares an AppKit view type registered under a native class name, with only the two native
 * construction paths.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportGenericCsvView")]
    public class ImportGenericCsvView : BaseView 
    {
        public ImportGenericCsvView(nint handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ImportGenericCsvView(NSCoder coder) : base(coder)
        {

        }
    }
}
