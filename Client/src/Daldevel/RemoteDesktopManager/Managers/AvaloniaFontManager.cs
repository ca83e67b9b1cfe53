/*
 * Reads the desktop's default font from GTK and applies it to the Avalonia application's resources
 * and theme. ApplyFontSettings first reports the detected family to AppFonts, then picks the
 * family to use through ResolveApplicationFontFamily and writes it to the "DefaultFontFamily"
 * resource and the theme definition. It also writes the converted size to "DefaultFontSize", or
 * removes that resource when no size was found.
 */
using Daldevel.CynoNor;
using Daldevel.CynoNor.Core.Actipro.Theming;
using Daldevel.CynoNor.Helpers;
using Daldevel.CynoNor.Theming;
using Avalonia;
using Avalonia.Media;
using Avalonia.Styling;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AvaloniaFontManager
    {
        public static void ApplyFontSettings()
        {
            // With no current application there is nothing to update, so the call does nothing.
            if (Application.Current is { } application)
            {
                ApplyFontSettings(application);
            }
        }

        public static void ApplyFontSettings(Application application)
        {
            try
            {
                (string? systemFontFamily, double fontSize) = ReadDesktopFont();

                AppFonts.ConfigureDetectedSystemFont(systemFontFamily);

                FontFamily applicationFontFamily = ResolveApplicationFontFamily(systemFontFamily);
                // The same FontFamily instance goes to both the resources and the theme, so the
                // two cannot disagree.
                application.Resources["DefaultFontFamily"] = applicationFontFamily;
                DaldevelActiproThemeDefinition.Instance.SetFontFamily(applicationFontFamily);

                if (fontSize > 0)
                {
                    application.Resources["DefaultFontSize"] = fontSize;
                }
                else
                {
                    // Removing the key keeps a size from an earlier call from staying in place
                    // when the desktop font can no longer be read.
                    application.Resources.Remove("DefaultFontSize");
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, so resources written before the failure keep their
                // new values.
                IServiceExtensions.Instance.LogDebug(ex, false, true);
            }
        }

        private static (string? FontFamily, double FontSize) ReadDesktopFont()
        {
            using var style = new Gtk.Style();
            Pango.FontDescription? fontDescription = style.FontDesc;

            if (string.IsNullOrEmpty(fontDescription?.Family))
            {
                // A size of 0 here makes ApplyFontSettings drop the size resource, and the null
                // family lets the options or the safe font decide.
                return (null, 0);
            }

            // Pango font sizes are expressed in points (scaled by 1024).
            // CSS / Avalonia "pt" values are defined at 96 DPI, while Pango points
            // are defined at 72 DPI. Convert: CSS_pt = Pango_pt * 96 / 72.
            double fontSize = fontDescription.Size / (double)Pango.Scale.PangoScale * 1.333333333;
            // For example, a Pango size of 11264 is 11 Pango points, which gives about 14.67.
            return (fontDescription.Family, fontSize);
        }

        private static FontFamily ResolveApplicationFontFamily(string? systemFontFamily)
        {
            // The family is chosen in this order: the safe-font option, the configured family, the
            // detected system family, and finally the safe font.
            if (OptionManager.Options.UseSafeFontForAvalonia)
            {
                return SystemFontHelper.CreateSafeFontFamily();
            }

            string configuredFontFamily = OptionManager.Options.ApplicationFontFamily;
            if (string.IsNullOrWhiteSpace(configuredFontFamily))
            {
                configuredFontFamily = systemFontFamily ?? string.Empty;
            }

            return string.IsNullOrWhiteSpace(configuredFontFamily)
                ? SystemFontHelper.CreateSafeFontFamily()
                : SystemFontHelper.CreateFontFamilyWithFallback(configuredFontFamily);
        }
    }
}
