using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ImportOverrideConfirmationMessageViewController")]
    partial class ImportOverrideConfirmationMessageViewController
    {
        private void ReleaseDesignerOutlets ()
        {
            
        }
    }
}
