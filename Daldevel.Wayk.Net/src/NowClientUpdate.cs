/*
 * Wraps a native update checker created from three version components. It reports the current and
 * latest version strings, CheckVersion returns the native result code unchanged, and Dispose frees
 * the native object.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowClientUpdate : NowObject {

        public string CurrentVersion => WaykMarshaller.GetUtf8String(NativeNow.NowClientUpdate_CurrentVersion(this));
        public string LatestVersion => WaykMarshaller.GetUtf8String(NativeNow.NowClientUpdate_LatestVersion(this));

        public int CheckVersion() => NativeNow.NowClientUpdate_CheckVersion(this);

        public NowClientUpdate(UInt16 currentMajor, UInt16 currentMinor, UInt16 currentPath)
            : base(NativeNow.NowClientUpdate_New(currentMajor, currentMinor, currentPath)) { }

        public override void Dispose() {
            NativeNow.NowClientUpdate_Free(this);
            base.Dispose();
        }
    }
}
