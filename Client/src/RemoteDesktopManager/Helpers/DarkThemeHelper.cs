/*
 * Decides whether the app should look dark, sets the AppCompat night mode to match a stored or
 * given preference, and tints images for dark mode. IsDarkTheme is the single switch: the image
 * and icon extension methods send each image through ToDarkThemeDrawable, which asks
 * GetDarkThemeColor for a tint and applies it only in dark mode. InitDarkTheme runs at startup and
 * reads the saved preference from shared preferences. TransformBlackCustomImage keeps the
 * BlackCustom palette entry in step with the current theme, so it must run again whenever the
 * theme changes once the image managers exist.
 */
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Graphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using Resources;
using System;

namespace RemoteDesktopManager.Helpers
{
    public static class DarkThemeHelper
    {
        /// <summary>
        /// Only compares the running SDK level with Froyo; IsDarkTheme and InitDarkTheme use it as
        /// a gate.
        /// </summary>
        public static bool IsDarkThemeSupported => Build.VERSION.SdkInt >= BuildVersionCodes.Froyo;

        /// <summary>
        /// Check for dark theme using FOLLOW_SYSTEM setting, Dark Mode and dark theme support.
        /// https://medium.com/androiddevelopers/using-light-or-dark-theme-in-your-android-app-216c1a339459
        /// </summary>
        public static bool IsDarkTheme => AppCompatDelegate.DefaultNightMode == AppCompatDelegate.ModeNightYes || (AppCompatDelegate.DefaultNightMode == AppCompatDelegate.ModeNightFollowSystem && ((Android.App.Application.Context.Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes && IsDarkThemeSupported));

        public static Image ListMoreVerticalDark24 => IsDarkTheme ? ImageResources.ListMoreVerticalWhite24 : ImageResources.ListMoreVerticalBlack24;
        public static Image ListMoreVerticalLight24 => IsDarkTheme ? ImageResources.ListMoreVerticalWhite24 : ImageResources.ListMoreVerticalWhite24;

        /// <summary>
        /// Pass managersAreInitialized as false when CustomImageManager and ImagePaletteManager are
        /// not ready yet, because TransformBlackCustomImage writes to both.
        /// </summary>
        public static void ApplyTheme(DarkThemePreference theme, bool managersAreInitialized = true)
        {
            int mode = ToAppCompatMode(theme);
            // The mode is written only when it differs, so repeated calls with the same preference
            // leave AppCompat untouched.
            if (AppCompatDelegate.DefaultNightMode != mode)
                AppCompatDelegate.DefaultNightMode = mode;

            //custom image needs to be initiated
            if(managersAreInitialized)
                TransformBlackCustomImage();
        }

        public static Color GetDarkThemeColor(Image image)
        {
            if (image == null)
                return null;

            return GetDarkThemeColor(ImagePaletteManager.GetPaletteType(image.ImageName));
        }

        /// <summary>
        /// Several palettes share one color resource (both oranges use session, both greens use
        /// vpn); any palette not listed leaves resId at -1 and gives null, which callers read as
        /// "no tint".
        /// </summary>
        public static Color GetDarkThemeColor(ImagePaletteType paletteType)
        {
            int resId = -1;

            switch (paletteType)
            {
                case ImagePaletteType.GreyEEECF2: resId = Resource.Color.section; break;
                case ImagePaletteType.OrangeE79200: //Orange
                case ImagePaletteType.OrangeEA9835: resId = Resource.Color.session; break;
                case ImagePaletteType.RedE74D22: resId = Resource.Color.credential; break;
                case ImagePaletteType.CyanA7CECF: resId = Resource.Color.dashboard; break;
                case ImagePaletteType.BrownB78D68: resId = Resource.Color.folder; break;
                case ImagePaletteType.YellowE2B92F: resId = Resource.Color.macro_script; break;
                case ImagePaletteType.Blue3079A4: resId = Resource.Color.nav; break;
                case ImagePaletteType.BlueB8CAD0: resId = Resource.Color.ribbon; break;
                case ImagePaletteType.Green137230:
                case ImagePaletteType.GreenB2E0D1: resId = Resource.Color.vpn; break;

                case ImagePaletteType.BlackCustom: resId = Resource.Color.dark; break;
            }

            // The color is resolved through the first opened activity, so it depends on at least
            // one activity being registered in OpenedActivityManager.
            return resId == -1 ? null : (Color)Client.SupportLibraryHelper.GetColorV23(RemoteDesktopManager.Managers.OpenedActivityManager.AnyActivity, resId);
        }

        public static void DarkThemeSetImageBitmap(this ImageView imageView, Image image)
        {
            if (imageView == null)
                return;

            Image img = image;
            if (img != null)
                imageView.SetImageDrawable(ToDarkThemeDrawable(img));
            else
                imageView.SetImageBitmap(image?.NativeImage);
        }

        public static void DarkThemeSetImageDrawable(this ImageView imageView, Android.Graphics.Drawables.Drawable drawable)
        {
            imageView.SetImageDrawable(ToDarkThemeDrawable((Image)drawable) ?? drawable);
        }

        public static Android.App.AlertDialog.Builder DarkThemeSetIcon(this Android.App.AlertDialog.Builder builder, Image image)
        {
            return builder.SetIcon(ToDarkThemeDrawable(image));
        }

        public static Android.Views.IMenuItem DarkThemeSetIcon(this Android.Views.IMenuItem item, Image image)
        {
            return item.SetIcon(ToDarkThemeDrawable(image));
        }

        public static void DarkThemeSetIcon(this AndroidX.AppCompat.App.ActionBar actionBar, Image image)
        {
            actionBar.SetIcon(ToDarkThemeDrawable(image));
        }

        /// <summary>
        /// https://medium.com/androiddevelopers/using-light-or-dark-theme-in-your-android-app-216c1a339459
        /// </summary>
        /// <param name="context"></param>
        public static void InitDarkTheme(Android.Content.Context context)
        {
            // On SDK levels that fail the check, the saved choice is deleted and light mode is
            // forced; the managers flag is true on this path only.
            if (!IsDarkThemeSupported)
            {
                var editor = context.GetSharedPreferencesEditor(context.GetString(Client.Resource.String.SharedPreferences));
                editor?.Remove(context.GetString(Client.Resource.String.shprDarkThemePreference))?.Commit();

                //force light theme
                ApplyTheme(DarkThemePreference.Light, true);
                return;
            }

            ApplyTheme(GetSavedDarkThemeMode(), false);
        }

        public static int ToAppCompatMode(DarkThemePreference darkThemePreference)
        {
            switch (darkThemePreference)
            {
                case DarkThemePreference.Light: return AppCompatDelegate.ModeNightNo;
                case DarkThemePreference.Dark: return AppCompatDelegate.ModeNightYes;
                default: return AppCompatDelegate.ModeNightFollowSystem;
            }
        }

        /// <summary>
        /// Both the light theme and a missing tint return the image unchanged; otherwise the tint
        /// is set as a color filter on the drawable obtained by casting the image.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable ToDarkThemeDrawable(Image originalImage)
        {
            if (!IsDarkTheme)
                return (Android.Graphics.Drawables.Drawable)originalImage;

            Daldevel.Drawing.Color color = GetDarkThemeColor(originalImage);
            if (color == null)
                return (Android.Graphics.Drawables.Drawable)originalImage;

            Android.Graphics.Drawables.Drawable darkThemeDrawable = (Android.Graphics.Drawables.Drawable)originalImage;
            // With SrcAtop, the tint is drawn only where the icon is already opaque, so the icon
            // keeps its shape and transparency and only its color changes.
            darkThemeDrawable.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)(Android.Graphics.Color)color, BlendModeCompat.SrcAtop));

            return darkThemeDrawable;
        }

        public static void TransformBlackCustomImage()
        {
            // One of two fixed colors is picked depending on IsDarkTheme, and the same value is
            // pushed into the palette so that palette lookups for BlackCustom agree with the image
            // set.
            CustomImageManager.BlackCustomImageSet.Color = IsDarkTheme ? Daldevel.Drawing.Color.FromArgb(9, 9, 9) : Daldevel.Drawing.Color.FromArgb(8, 8, 8);
            
            ImagePaletteManager.SetPaletteColor(ImagePaletteType.BlackCustom, CustomImageManager.BlackCustomImageSet.Color);
        }

        private static DarkThemePreference GetSavedDarkThemeMode()
        {
            DarkThemePreference darkThemePreference = DarkThemePreference.System;

            Android.Content.Context context = Android.App.Application.Context;
            // Parses the preference name stored under the shprDarkThemePreference key into the
            // enum; a missing key passes null to TryParse.
            Enum.TryParse(SharedPreferencesUtils.GetSharedPreferences(context, context.GetString(Client.Resource.String.SharedPreferences)).GetString(context.GetString(Client.Resource.String.shprDarkThemePreference), null), out darkThemePreference);

            return darkThemePreference;
        }
    }
}
