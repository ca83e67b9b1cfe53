using System.CodeDom.Compiler;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
    partial class TrustedSignersView {
        void ReleaseDesignerOutlets() {
        }
    }
}
