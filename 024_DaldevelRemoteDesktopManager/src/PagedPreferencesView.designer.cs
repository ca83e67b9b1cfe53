using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PagedPreferencesView")]
    partial class PagedPreferencesView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
