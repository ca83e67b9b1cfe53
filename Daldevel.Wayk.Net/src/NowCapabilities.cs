/*
 * Reads capability data of a sharee: the remote NowSystem capset and per-action input definitions,
 * each copied from native memory into a nullable managed struct.
 */
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCapabilities : NowObject {
        public NowCapabilities(NowSharee sharee) : base(NativeNow.NowSharee_GetCapabilities(sharee)) {
        }

        public NowSystemCapset? GetSystemRemoteCapset() {
            // The name buffer stays valid until the copy below has finished.
            using (var capsetNameNative = (NativeUtf8String) "NowSystem") {
                return WaykMarshaller.PtrToStructure<NowSystemCapset>(
                    NativeNow.NowCapabilities_GetRemoteCapset(this, capsetNameNative));
            }
        }
        public NativeNowInputActionDef? GetInputActionDef(NowInputAction code) {
            return WaykMarshaller.PtrToStructure<NativeNowInputActionDef>(NativeNow.NowCapabilities_GetInputActionDef(this, code));
        }
    }
}
