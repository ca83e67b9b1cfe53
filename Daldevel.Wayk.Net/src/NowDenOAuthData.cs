namespace Daldevel.Wayk.Net
{
    using Native;

    public class NowDenOAuthData : NowObject
    {
        public NowDenOAuthData()
            : base(NativeNow.NowDenOAuthData_New()) { }

        /// <summary>
        /// The struct is passed by ref to a local copy. Changes native code makes to it are not
        /// seen by the caller.
        /// </summary>
        public bool Initialize(NowDenConfigurationStruct denConfig)
        {
            return NativeNow.NowDenOAuthData_Init(this, ref denConfig) == 1;
        }

        /// <summary>
        /// Disposes before the native free runs.
        /// </summary>
        public void Free()
        {
            Dispose();
            NativeNow.NowDenOAuthData_Free(this);
        }
    }
}
