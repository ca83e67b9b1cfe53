/// <summary>
/// Identity of the running application.
/// </summary>
internal class AppIdentity
{
    /// <summary>
    /// Name of the entry assembly.
    /// </summary>
    public string? EntryAssemblyName { get; set; }

    /// <summary>
    /// macOS application identifier.
    /// </summary>
    public string? MacOSAppId { get; set; }

    /// <inheritdoc />
    public override string ToString()
    {
        // Only set properties are listed, e.g. "{ EntryAssemblyName = App }". When both are null
        // the result is "{  }".
        var sb = new System.Text.StringBuilder();
        sb.Append("{ ");
        if (EntryAssemblyName != null) sb.Append($"{nameof(EntryAssemblyName)} = {EntryAssemblyName}");
        if (MacOSAppId != null)
        {
            if (EntryAssemblyName != null) sb.Append(", ");
            sb.Append($"{nameof(MacOSAppId)} = {MacOSAppId}");
        }
        sb.Append(" }");
        return sb.ToString();
    }
}
