using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class FtpNativeConnectionSettingsView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
