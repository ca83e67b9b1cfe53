using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    /// <summary>
    /// The viewing side of a session, built from a settings context. Its handle is what NowAccess,
    /// NowInput, NowSurfaceManager and NowCapabilities are built from.
    /// </summary>
    public class NowSharee : NowObject {
        public NowSharee(NowSettings settings) : base(NativeNow.NowSharee_New(settings)) {
        }

        public override void Dispose() {
            base.Dispose();
            NativeNow.NowSharee_Free(this);
        }
    }
}
