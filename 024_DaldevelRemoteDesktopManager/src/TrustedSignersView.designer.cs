using System.CodeDom.Compiler;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
    [Register("TrustedSignersView")]
    partial class TrustedSignersView {
        void ReleaseDesignerOutlets() {
        }
    }
}
