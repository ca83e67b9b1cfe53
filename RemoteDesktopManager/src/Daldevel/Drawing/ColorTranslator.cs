namespace Daldevel.Drawing
{
    /// <summary>
    /// HTML color texts ("#RRGGBB" or a color name), through System.Drawing.ColorTranslator.
    /// </summary>
    public static class ColorTranslator
    {
        public static Color FromHtml(string html) => System.Drawing.ColorTranslator.FromHtml(html);

        public static string ToHtml(Color color) => System.Drawing.ColorTranslator.ToHtml(color);
    }
}
