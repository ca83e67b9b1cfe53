/*
 * Sets up and tears down the process-wide native API state behind one lock, with a flag that makes
 * both calls idempotent. Init configures native logging, loads the license, builds and starts the
 * localisation object (optionally overriding the product name), then starts the socket layer.
 * Shutdown releases those pieces and clears the flag so Init can run again. The app and i18n
 * objects are stored in static fields between the two calls.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Specifies how Wayk Now API should be initialized.
    /// </summary>
    public static class NowApi
    {
        /// <summary>
        /// Guards the initialized flag and the app and i18n fields, so concurrent Init and Shutdown
        /// calls run one at a time.
        /// </summary>
        private static readonly object lockObj = new object();
        private static bool initialized = false;
        private static NowApp app;
        private static NowI18n i18n;

        /// <summary>
        /// Initializes the Wayk Now API.
        /// </summary>
        /// <param name="language">Wayk Now API language (default: "en")</param>
        /// <param name="productName">Wayk Now product name substitution (optional)</param>
        /// <returns>API initialized?</returns>
        public static bool Init(string language = "en", string productName = null, NowLoggingLevel loggingLevel = NowLoggingLevel.WLOG_OFF, string loggingPath = null)
        {
            lock (lockObj)
            {
                // A second call returns true at once and ignores its arguments, so the language,
                // product name and logging settings of the first successful call stay in force.
                if (initialized)
                {
                    return initialized;
                }

                app = NowApp.Instance;

                // A full logging path is split into folder and file name, e.g. "C:\logs\now.log"
                // gives "C:\logs" and "now.log"; an empty or null path falls back to the app's own
                // log location.
                var logPath = string.IsNullOrEmpty(loggingPath) ? app.LogPath : Path.GetDirectoryName(loggingPath);
                var logFile = string.IsNullOrEmpty(loggingPath) ? app.LogFile : Path.GetFileName(loggingPath);

                using (var utf8LogPath = new NativeUtf8String(logPath))
                using (var utf8LogFile = new NativeUtf8String(logFile))
                {
                    // The native logger is configured before the license is loaded and
                    // localisation starts.
                    NativeNow.NowLog_Init((uint)loggingLevel, IntPtr.Zero, (IntPtr)utf8LogPath, (IntPtr)utf8LogFile);
                    app.LoadLicense();

                    i18n = new NowI18n();
                    i18n.SetLanguage(language);
                    i18n.SetLanguagePath(app.LanguagePath);
                    // The language and its path are set before Init; the product-name override is
                    // inserted after Init.
                    i18n.Init();

                    if (!string.IsNullOrEmpty(productName))
                    {
                        // Builds a JSON fragment such as { "wayk": { "productName": "Acme \"Pro\""
                        // } } from an escaped name, registered under the language key "override".
                        string json = $"{{ \"wayk\": {{ \"productName\": \"{EscapeJson(productName)}\" }} }}";
                        i18n.InsertLanguage("override", json);
                    }

                    NowTransport.WSAStartup();
                    // The flag is set only at the end, so an exception anywhere above leaves it
                    // false and a later Init retries from the start.
                    initialized = true;
                }
            }

            return initialized;
        }

        private static string EscapeJson(string value)
        {
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < 0x20)
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shutdown the Wayk Now API
        /// </summary>
        public static void Shutdown()
        {
            lock (lockObj)
            {
                if (!initialized)
                {
                    return;
                }

                // Resources are released in reverse order: localisation, then the app, then the
                // socket layer. The flag is cleared last.
                i18n.Dispose();
                app.Dispose();

                NowTransport.WSACleanup();
                initialized = false;
            }
        }
    }
}
