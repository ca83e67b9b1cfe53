using System.CodeDom.Compiler;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ImportOverrideConfirmationMessageView")]
    partial class ImportOverrideConfirmationMessageView
    {
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
