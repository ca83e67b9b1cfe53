/*
 * Mirrors a CGRect as four sequential doubles, so it can cross native calls by value, and prints
 * itself under the CGRect name.
 */
using System.Runtime.InteropServices;
using System.Text;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal record struct NativeRect(double X, double Y, double Width, double Height)
{
    public override readonly string ToString()
    {
        StringBuilder text = new StringBuilder();
        text.Append("CGRect");
        text.Append(" { ");
        // PrintMembers always returns true, so a space always follows the members. For example, 1,
        // 2, 3, 4 prints CGRect { X = 1, Y = 2, Width = 3, Height = 4 }.
        if (PrintMembers(text))
        {
            text.Append(' ');
        }

        text.Append('}');
        return text.ToString();
    }

    private readonly bool PrintMembers(StringBuilder builder)
    {
        builder.Append("X = ");
        builder.Append(X.ToString());
        builder.Append(", Y = ");
        builder.Append(Y.ToString());
        builder.Append(", Width = ");
        builder.Append(Width.ToString());
        builder.Append(", Height = ");
        builder.Append(Height.ToString());
        return true;
    }
}
