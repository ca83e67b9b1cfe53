using Foundation;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    partial class WaitingForVPNViewController
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
