using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class RegistrationOptionView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
