using AppKit;

namespace Daldevel.Drawing
{
    /// <summary>
    /// The macOS front end's view of a color, as the GTK one's is an RGBA: the AppKit color of the same channels.
    /// </summary>
    public readonly partial struct Color
    {
        public static implicit operator NSColor(Color color)
        {
            return color.IsEmpty ? null : NSColor.FromRgba(color.R, color.G, color.B, color.A);
        }

        public static implicit operator Color(NSColor nsColor)
        {
            if (nsColor == null)
            {
                return Empty;
            }

            return FromArgb(ToByte(nsColor.AlphaComponent), ToByte(nsColor.RedComponent), ToByte(nsColor.GreenComponent), ToByte(nsColor.BlueComponent));
        }

        static int ToByte(System.Runtime.InteropServices.NFloat component)
        {
            return (int)Math.Round(Math.Clamp((double)component, 0, 1) * 255);
        }
    }
}
