using System.Text;

namespace Daldevel.Wayk.Net
{
    using Native;

    /// <summary>
    /// Managed view of the native den configuration. It keeps the raw struct for passing back to
    /// native calls.
    /// </summary>
    public class NowDenConfiguration
    {
        private NowDenConfigurationStruct denConfigStruct;

        public string RouterUrl { get; set; }
        public string LucidUrl { get; set; }
        public string PickyUrl { get; set; }
        public string Realm { get; set; }
        public string WaykClientId { get; set; }
        public NowDenConfigurationStruct Struct
        {
            get => denConfigStruct;
        }

        /// <summary>
        /// Returns null when the native lookup returns nonzero, so callers must check the result.
        /// </summary>
        public static NowDenConfiguration Create(string denUrl)
        {
            NowDenConfiguration denConfig = null;
            using (NativeUtf8String denUrlHandle = (NativeUtf8String)denUrl)
            {
                NowDenConfigurationStruct denConfigStruct = default(NowDenConfigurationStruct);
                if (NativeNow.NowDenUtil_GetConfiguration(denUrlHandle, ref denConfigStruct) == 0)
                {
                    denConfig = new NowDenConfiguration(denConfigStruct);
                }
            }

            return denConfig;
        }

        public NowDenConfiguration(NowDenConfigurationStruct denConfigStruct)
        {
            this.denConfigStruct = denConfigStruct;
            // The whole fixed byte arrays are decoded, so any bytes after a nul terminator also
            // end up in the strings.
            RouterUrl = Encoding.UTF8.GetString(denConfigStruct.routerUrl);
            LucidUrl = Encoding.UTF8.GetString(denConfigStruct.lucidUrl);
            PickyUrl = Encoding.UTF8.GetString(denConfigStruct.pickyUrl);
            Realm = Encoding.UTF8.GetString(denConfigStruct.realm);
            WaykClientId = Encoding.UTF8.GetString(denConfigStruct.waykClientId);
        }
   }
}
