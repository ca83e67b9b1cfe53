using System;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Colors of the image palettes, as colors and as HTML hex text. The palettes' own colors are part of the
    /// art, which isn't there: each palette gets a stable color of its own, derived from its name, and None
    /// and Default get the application's blue.
    /// </summary>
    public static class ImagePaletteManager
    {
        public static Color DefaultColor => Color.FromArgb(31, 133, 235);

        private static readonly System.Collections.Generic.Dictionary<ImagePaletteType, ImagePaletteDefinition> definitions = new();

        /// <summary>The palette's definition, whose colour the front end may set; it starts as GetColor's.</summary>
        public static ImagePaletteDefinition GetDefinition(ImagePaletteType imagePaletteType)
        {
            lock (definitions)
            {
                if (!definitions.TryGetValue(imagePaletteType, out var definition))
                    definitions[imagePaletteType] = definition = new ImagePaletteDefinition(GetColor(imagePaletteType));
                return definition;
            }
        }

        public static Color GetColor(ImagePaletteType imagePaletteType)
        {
            lock (definitions)
            {
                if (definitions.TryGetValue(imagePaletteType, out var definition))
                    return definition.Color;
            }

            if (imagePaletteType == ImagePaletteType.None || imagePaletteType == ImagePaletteType.Default)
                return DefaultColor;

            // FNV-1a over the name gives the hue; saturation and lightness stay readable on light and dark.
            uint hash = 2166136261;
            foreach (var c in imagePaletteType.ToString())
                hash = (hash ^ c) * 16777619;
            return FromHsl(hash % 360, 0.65, 0.5);
        }

        /// <summary>The palette's color as "#RRGGBB".</summary>
        public static string GetPaletteColor(ImagePaletteType imagePaletteType) => ToHex(GetColor(imagePaletteType));

        public static Color GetPaletteColorAsColor(ImagePaletteType imagePaletteType) => GetColor(imagePaletteType);

        public static string ToHex(Color color) => $"#{color.R:X2}{color.G:X2}{color.B:X2}";

        /// <summary>"#RRGGBB", or "#AARRGGBB" with the alpha channel.</summary>
        public static string ToHexColor(Color color, bool withAlpha = false) => withAlpha ? $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}" : ToHex(color);

        /// <summary>
        /// A colour given as text ("#RRGGBB", "rgb(...)" or a colour name) as the GTK front end's colour; text GTK
        /// can't read gives transparent black.
        /// </summary>
        public static Gdk.RGBA ToColor(string color)
        {
            var rgba = new Gdk.RGBA();
            rgba.Parse(color ?? string.Empty);
            return rgba;
        }

        private static Color FromHsl(double hue, double saturation, double lightness)
        {
            double chroma = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            double x = chroma * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = lightness - chroma / 2;
            (double r, double g, double b) = hue switch
            {
                < 60 => (chroma, x, 0d),
                < 120 => (x, chroma, 0d),
                < 180 => (0d, chroma, x),
                < 240 => (0d, x, chroma),
                < 300 => (x, 0d, chroma),
                _ => (chroma, 0d, x),
            };
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
