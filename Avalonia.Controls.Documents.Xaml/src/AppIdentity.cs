/*
 * Holds an entry assembly name and a macOS app id, and ToString renders whichever are non-null as
 * "{ Name = value }". The ", " separator is added only when both are set, and with neither set the
 * result is "{  }".
 */
using System.Text;

internal class AppIdentity
{
    public string EntryAssemblyName { get; set; }

    public string MacOSAppId { get; set; }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("{ ");
        if (EntryAssemblyName != null)
            builder.Append($"{nameof(EntryAssemblyName)} = {EntryAssemblyName}");
        if (MacOSAppId != null)
        {
            if (EntryAssemblyName != null)
                builder.Append(", ");
            builder.Append($"{nameof(MacOSAppId)} = {MacOSAppId}");
        }
        builder.Append(" }");
        return builder.ToString();
    }
}
