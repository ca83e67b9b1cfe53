namespace Daldevel.Drawing
{
    /// <summary>
    /// A color of the core, converted to and from System.Drawing.Color, which does the work.
    /// </summary>
    public readonly partial struct Color
    {
        private readonly System.Drawing.Color color;

        private Color(System.Drawing.Color color)
        {
            this.color = color;
        }

        public byte A => color.A;
        public byte R => color.R;
        public byte G => color.G;
        public byte B => color.B;
        public bool IsEmpty => color.IsEmpty;
        public string Name => color.Name;

        public static Color Empty => default;
        public static Color Black => System.Drawing.Color.Black;
        public static Color Blue => System.Drawing.Color.Blue;
        /// <summary>The blue the dashboards draw their values in (ImagePaletteManager.DefaultColor).</summary>
        public static Color DashboardColor => Daldevel.RemoteDesktopManager.Managers.ImagePaletteManager.DefaultColor;
        public static Color Gray => System.Drawing.Color.Gray;
        public static Color Green => System.Drawing.Color.Green;
        public static Color Maroon => System.Drawing.Color.Maroon;
        public static Color Orange => System.Drawing.Color.Orange;
        public static Color Red => System.Drawing.Color.Red;
        public static Color White => System.Drawing.Color.White;
        public static Color WhiteSmoke => System.Drawing.Color.WhiteSmoke;

        public static Color FromArgb(int argb) => System.Drawing.Color.FromArgb(argb);
        public static Color FromArgb(int red, int green, int blue) => System.Drawing.Color.FromArgb(red, green, blue);
        public static Color FromArgb(int alpha, int red, int green, int blue) => System.Drawing.Color.FromArgb(alpha, red, green, blue);
        public static Color FromArgb(int alpha, Color baseColor) => System.Drawing.Color.FromArgb(alpha, baseColor.color);

        public int ToArgb() => color.ToArgb();

        /// <summary>
        /// "#RRGGBB", or "#AARRGGBB" with the alpha.
        /// </summary>
        public string ToHexColor(bool withAlpha = false) => Daldevel.RemoteDesktopManager.Managers.ImagePaletteManager.ToHexColor(this, withAlpha);

        public override string ToString() => color.ToString();

        public static implicit operator Color(System.Drawing.Color color) => new Color(color);
        public static implicit operator System.Drawing.Color(Color color) => color.color;

        /// <summary>The GTK colour: the channels as fractions of 255.</summary>
        public static explicit operator Gdk.RGBA(Color color) => new Gdk.RGBA { Red = color.R / 255d, Green = color.G / 255d, Blue = color.B / 255d, Alpha = color.A / 255d };
        public static bool operator ==(Color left, Color right) => left.color == right.color;
        public static bool operator !=(Color left, Color right) => left.color != right.color;
        public override bool Equals(object obj) => obj is Color other && other.color == color;
        public override int GetHashCode() => color.GetHashCode();
    }
}
