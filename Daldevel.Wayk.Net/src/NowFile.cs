namespace Daldevel.Wayk.Net
{
    using Native;

    /// <summary>
    /// Filename helper that passes the name to native code as a UTF-8 string.
    /// </summary>
    public class NowFile
    {
        public static string Base(string filename)
        {
            // The returned pointer is read before the native filename is released.
            using (var filenameHandle = (NativeUtf8String)filename)
            {
                return WaykMarshaller.GetUtf8String(NativeNow.NowFile_Base(filenameHandle));
            }
        }
    }
}
