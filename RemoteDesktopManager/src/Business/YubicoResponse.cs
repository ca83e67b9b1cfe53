using System;
using System.Collections.Generic;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A YubiCloud validation answer, read from its "key=value" lines.
    /// </summary>
    public class YubicoResponse : IYubicoResponse
    {
        private readonly SortedDictionary<string, string> map = new SortedDictionary<string, string>(StringComparer.Ordinal);

        public YubicoResponse(string body, string url)
        {
            Url = url;
            using var reader = new StringReader(body ?? string.Empty);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var index = line.IndexOf('=');
                if (index > 0)
                    map[line.Substring(0, index)] = line.Substring(index + 1).Trim();
            }

            Status = Enum.TryParse(Get("status")?.Replace("_", string.Empty), true, out YubicoResponseStatus status) ? status : YubicoResponseStatus.BackendError;
            int.TryParse(Get("sl"), out var sync);
            int.TryParse(Get("sessioncounter"), out var sessionCounter);
            int.TryParse(Get("sessionuse"), out var useCounter);
            int.TryParse(Get("timestamp"), out var timestamp);
            Sync = Get("sl");
            SessionCounter = sessionCounter;
            UseCounter = useCounter;
            Timestamp = timestamp;
            // The public id is the OTP without its last 32 (modhex) characters.
            PublicId = Otp != null && Otp.Length > 32 ? Otp.Substring(0, Otp.Length - 32) : null;
        }

        public string H => Get("h");
        public string Nonce => Get("nonce");
        public string Otp => Get("otp");
        public string PublicId { get; }
        public IEnumerable<KeyValuePair<string, string>> ResponseMap => map;
        public int SessionCounter { get; }
        public YubicoResponseStatus Status { get; internal set; }
        public string Sync { get; }
        public string T => Get("t");
        public int Timestamp { get; }
        public string Url { get; }
        public int UseCounter { get; }

        private string Get(string key) => map.TryGetValue(key, out var value) ? value : null;
    }
}
