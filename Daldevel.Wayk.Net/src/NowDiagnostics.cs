namespace Daldevel.Wayk.Net
{
    using Native;

    public class NowDiagnostics : NowObject
    {
        public NowDiagnostics()
            : base(NativeNow.NowDiagnostics_New())
        { }

        /// <summary>
        /// Succeeds only when the native call returns exactly 1.
        /// </summary>
        public bool Generate()
        {
            return NativeNow.NowDiagnostics_Generate(this) == 1;
        }

        public void SetOutputPath(string path)
        {
            using (NativeUtf8String nativePath = (NativeUtf8String)path)
            {
                NativeNow.NowDiagnostics_SetOutputPath(this, nativePath);
            }
        }

        /// <summary>
        /// Frees the native object first, then disposes the managed wrapper. NowDenOAuthData.Free
        /// uses the opposite order.
        /// </summary>
        public void Free()
        {
            NativeNow.NowDiagnostics_Free(this);
            Dispose();
        }
    }
}
