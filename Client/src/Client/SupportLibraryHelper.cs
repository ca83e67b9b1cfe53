/*
 * Wraps Android APIs whose signatures changed between platform levels. Each helper branches on
 * Build.VERSION.SdkInt and calls the newer method when it is available, falling back to the older
 * form otherwise. A few helpers detect the device environment, where DeX mode is read through Java
 * reflection and any failure yields false. On older devices the text cursor drawable is set by
 * writing a private TextView field through JNI. The methods keep no state apart from the two
 * constants used for that JNI lookup.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.DrawerLayout.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Globalization;

namespace Client
{
    public static class SupportLibraryHelper
    {
        /// <summary>
        /// These are the private TextView field name and its JNI type signature ("I" means int),
        /// used by the cursor fallback below API 29.
        /// </summary>
        private const string CursorDrawableResKey = "mCursorDrawableRes";
        private const string IntType = "I";

        /// <summary>
        /// Deprecated FromHtml(string) - API 24, https://developer.android.com/reference/android/text/Html
        /// </summary>
        public static ISpanned FromHtmlV24(string htmlString)
        {
            // From API 24 onward, ModeLegacy is passed to keep the parsing behavior of the
            // single-argument overload that older devices use.
            return Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(htmlString, FromHtmlOptions.ModeLegacy) : Html.FromHtml(htmlString);
        }

        /// <summary>
        /// Deprecated GetColor(int) - API 23, https://developer.android.com/reference/android/content/res/Resources#getColor(int)
        /// </summary>
        public static Color GetColorV23(Context context, int colorId)
        {
            // A null context falls back to the application context, so callers without an activity
            // can still resolve colors.
            var applicationContext = context ?? Application.Context;
            var colorIdValue = ContextCompat.GetColor(applicationContext, colorId);
            // The packed ARGB int is formatted as eight hex digits and parsed back. For example,
            // 0xFF3366CC, which is negative as an int, becomes "#FF3366CC" through X8's
            // two's-complement formatting.
            return Color.ParseColor(string.Format(CultureInfo.InvariantCulture, "#{0:X8}", colorIdValue));
        }

        /// <summary>
        /// Deprecated GetHour() - API 23, https://developer.android.com/reference/android/widget/TimePicker#getHour()
        /// </summary>
        public static int GetHourV23(this TimePicker timePicker)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return timePicker.Hour;
            }

            // Before API 23, CurrentHour is a boxed Java Integer, so it is unboxed with IntValue.
            return timePicker.CurrentHour.IntValue();
        }

        /// <summary>
        /// Deprecated GetMinute() - API 23, https://developer.android.com/reference/android/widget/TimePicker#getMinute()
        /// </summary>
        public static int GetMinuteV23(this TimePicker timePicker)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return timePicker.Minute;
            }

            return timePicker.CurrentMinute.IntValue();
        }

        public static bool IsChromeBook(Context context)
        {
            return context.PackageManager!.HasSystemFeature("org.chromium.arc");
        }

        /// <summary>
        /// Deprecated IsInMultiWindowMode - API 24, https://developer.android.com/reference/android/app/Activity.html#isInMultiWindowMode()
        /// </summary>
        public static bool IsInMultiWindowModeV24(this Activity activity)
        {
            // Multi-window mode does not exist before API 24, so the result is false there. The
            // DeX check runs only when standard multi-window mode is not reported.
            if (Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                return false;
            }

            if (activity.IsInMultiWindowMode)
            {
                return true;
            }

            return IsInSamsungDexMode(activity);
        }

        public static bool IsInSamsungDexMode(Context context)
        {
            // Samsung DeX support
            try
            {
                var configuration = context.Resources!.Configuration;
                Java.Lang.Class configurationClass = configuration!.Class!;
                // The constant is read as a static field, so the object passed to GetInt is not
                // used. The current mode is then read from the configuration instance. On devices
                // without these fields the lookup throws, and the method returns false.
                int SEM_DESKTOP_MODE_ENABLED = configurationClass.GetField("SEM_DESKTOP_MODE_ENABLED")!.GetInt(configurationClass);
                int currentDesktopMode = configurationClass.GetField("semDesktopModeEnabled")!.GetInt(configuration);
                return currentDesktopMode == SEM_DESKTOP_MODE_ENABLED;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
            {
            }
#pragma warning restore CA1031 // Do not catch general exception types

            return false;
        }

        public static bool IsNetworkReceiverSupported()
        {
            // Returns true from API 28 (P) onward.
            return Build.VERSION.SdkInt >= BuildVersionCodes.P;
        }

        public static void SetDrawerListenerV23(DrawerLayout drawer, DrawerLayout.IDrawerListener listener)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                drawer.AddDrawerListener(listener);
            }
            else
            {
                // Before API 23, SetDrawerListener is used, which replaces any existing listener
                // rather than adding another one.
                drawer.SetDrawerListener(listener);
            }
        }

        /// <summary>
        /// Deprecated setProgress(int) - API 24, https://developer.android.com/reference/android/widget/ProgressBar
        /// </summary>
        public static void SetProgressV24(this ProgressBar progressBar, int progress, bool animate = true)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                // The animate flag takes effect only from API 24 onward; older devices jump
                // straight to the value.
                progressBar.SetProgress(progress, animate);
            }
            else
            {
                progressBar.Progress = progress;
            }
        }

        /// <summary>
        /// Deprecated setTextAppearance(int) - API 23, https://developer.android.com/reference/android/widget/TextView
        /// </summary>
        public static void SetTextAppearanceV23(TextView textView, Context context, int styleId)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                textView.SetTextAppearance(styleId);
            }
            else
            {
#pragma warning disable CA1422 // Validate platform compatibility
                // Before API 23, the overload needs a context to resolve the style.
                textView.SetTextAppearance(context, styleId);
#pragma warning restore CA1422 // Validate platform compatibility
            }
        }

        /// <summary>
        /// Deprecated <see cref="TextView.TextCursorDrawable"/> - API 29, https://developer.android.com/reference/android/widget/TextView#setTextCursorDrawable(int)
        /// </summary>
        public static void SetTextCursorDrawableV29(TextView textView, int drawableID)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                textView.SetTextCursorDrawable(drawableID);
                return;
            }

            // Before API 29, the private int field holding the cursor resource id is written
            // directly. Any failure is logged and the cursor is left unchanged.
            try
            {
                var classRef = JNIEnv.FindClass(typeof(TextView));
                var fieldID = JNIEnv.GetFieldID(classRef, CursorDrawableResKey, IntType);
                JNIEnv.SetField(textView.Handle, fieldID, drawableID);
            }
            catch (System.Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }
    }
}
