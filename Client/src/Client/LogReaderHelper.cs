/*
 * Builds a plain-text diagnostic report for the running app. It starts with three header lines:
 * the API level, the device model and the app's version code, and then appends the output of
 * logcat. If the runtime, the process or its output stream is unavailable, the report returns
 * early with just the header lines. The byte variant produces the same report and converts it with
 * StringUtils.ToBytes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Daldevel.Utils;
using Java.Lang;
using System.Globalization;
using System.IO;

namespace Client
{
    public static class LogReaderHelper
    {
        public static string ExtractAndroidSystemLogs()
        {
            // If the package lookup throws, the exception is swallowed and info stays null, so the
            // Version Code line is written with an empty value.
            PackageInfo? info = null;
            try
            {
                info = Application.Context.PackageManager!.GetPackageInfo(Application.Context.ApplicationInfo!.PackageName!, PackageInfoFlags.Activities);
#pragma warning disable CA1031 // Do not catch general exception types
            }
            catch
            {
            }
#pragma warning restore CA1031 // Do not catch general exception types
            string? manufacturer = Build.Manufacturer;
            string? model = Build.Model;
            // When either value is null the model is blanked. Otherwise the manufacturer is
            // prefixed only when the model doesn't already start with it (a case-sensitive check).
            // For example, manufacturer "M1" and model "X2" give "M1 X2", while model "M1 X2" is
            // left unchanged.
            if (model == null || manufacturer == null)
            {
                model = string.Empty;
            }
            else if (!model.StartsWith(manufacturer))
            {
                model = manufacturer + " " + model;
            }

            string result = string.Empty;
            result += string.Format("API Level: {0}{1}", Build.VERSION.SdkInt, System.Environment.NewLine);
            result += string.Format("Product Info: {0}{1}", model, System.Environment.NewLine);
            result += string.Format("Version Code: {0}{1}", (info != null) ? info.LongVersionCode.ToString(CultureInfo.InvariantCulture) : "", System.Environment.NewLine);
            // The -d flag makes logcat dump the current buffer and exit instead of streaming, so
            // ReadToEnd below can reach the end of the stream.
            const string commandLogName = "logcat -d";

            Runtime? runtime = Runtime.GetRuntime();
            if (runtime == null)
            {
                return result;
            }

            Process? process = runtime.Exec(commandLogName);
            if (process == null)
            {
                return result;
            }

            try
            {
                Stream? stream = process.InputStream;
                if (stream == null)
                {
                    return result;
                }

                using var reader = new StreamReader(stream);
                // The output is drained before WaitFor so the child process cannot stall on a full
                // output pipe while this method waits for it to exit.
                result += reader.ReadToEnd();
                process.WaitFor();
            }
            finally
            {
                // Destroy runs in finally so the child process is released even if reading or
                // waiting throws.
                process.Destroy();
            }


            return result;
        }

        public static byte[] ExtractAndroidSystemLogsAsBytes()
        {
            string? logs = ExtractAndroidSystemLogs();
            return StringUtils.ToBytes(logs);
        }
    }
}
