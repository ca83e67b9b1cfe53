using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;

namespace WaykSharee
{
    internal class NowApp : NowObject
    {
        /// <summary>
        /// Wraps the process-wide app object. Release works through a static native call that does
        /// not take this handle.
        /// </summary>
        public NowApp()
            : base(NativeNow.NowApp_Get())
        {
        }

        public bool GetIsEnterpriseVersion()
        {
            return NativeNow.NowApp_IsEnterpriseVersion(NowPointer);
        }

        public int LoadLicense()
        {
            return NativeNow.NowApp_LoadLicense(NowPointer);
        }

        public void Release()
        {
            NativeNow.NowApp_Release();
        }
    }
}
