/*
 * Mirrors a CGSize as two sequential doubles and prints it as, for example, CGSize { Width = 640,
 * Height = 480 }, with numbers in the current culture's format.
 */
using System.Runtime.InteropServices;
using System.Text;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal record struct NativeSize(double Width, double Height)
{
    public override readonly string ToString()
    {
        StringBuilder text = new StringBuilder();
        text.Append("CGSize");
        text.Append(" { ");
        if (PrintMembers(text))
        {
            text.Append(' ');
        }

        text.Append('}');
        return text.ToString();
    }

    private readonly bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Width = ");
        builder.Append(Width.ToString());
        builder.Append(", Height = ");
        builder.Append(Height.ToString());
        return true;
    }
}
