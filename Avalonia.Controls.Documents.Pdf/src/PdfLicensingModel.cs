using System.Text;
using CynoNor.Licensing;

/// <summary>
/// Represents a product or feature enabled by a license.
/// </summary>
internal partial class LicenseEntitlement
{
    /// <summary>
    /// Avalonia Developer Tools
    /// </summary>
    public const string DeveloperToolsProduct = "avalonia-developer-tools";
    public const string ParcelProduct = "avalonia-parcel";
    /// <summary>
    /// CynoNor Visual Studio Extensions
    /// </summary>
    public const string VisualStudioExtension = "avalonia-vs-ext";
    /// <summary>
    /// CynoNor VSCode Extension
    /// </summary>
    public const string VSCodeExtension = "vscode-extension";
    public const string PreviewerProduct = "avalonia-previewer";

    /// <summary>
    /// Avalonia Parcel CLI Tool
    /// </summary>
    public const string ParcelConsoleProduct = "avalonia-parcel-console";

    /// <summary>
    /// Avalonia Developer Tools CLI Tool
    /// </summary>
    public const string DeveloperToolsConsoleProduct = "avalonia-developer-tools-console";

    /// <summary>
    /// Package ids like these are matched by ValidateProduct, ignoring case.
    /// </summary>
    public const string MediaControls = "Avalonia.Controls.Media";
    public const string WebViewControls = "Avalonia.Controls.WebView";
    public const string KeyboardControls = "Avalonia.Controls.Keyboard";
    public const string MarkdownControls = "Avalonia.Controls.Markdown";
    public const string TreeDataGridControls = "Avalonia.Controls.TreeDataGrid";
    public const string ChartsControls = "Avalonia.Controls.Charts";
    public const string PdfViewerControls = "Avalonia.Controls.PdfViewer";
    public const string RichTextEditorControls = "Avalonia.Controls.RichTextEditor";

    public const string HotReloadSupport = "CynoNor.DiagnosticsSupport.HotReload";

    /// <summary>
    /// Usage Feature flag to opt-out of the Avalonia Telemetry
    /// </summary>
    public const string TelemetryOptOutFeature = "feature:telemetry-optout";

    /// <summary>
    /// Paid usage feature.
    /// </summary>
    public const string PaidToolingFeature = "feature:paid-tooling";

    /// <summary>
    /// The name of the product.
    /// </summary>
    public string? Id { get; set; }

    /// <inheritdoc />
    public override string ToString() => Id;

    /// <summary>
    /// These conversions let Products take plain strings and subscriptions. A subscription becomes
    /// "product:" plus its lower-case name, which is the form TryGetSubscription parses back.
    /// </summary>
    public static implicit operator string?(LicenseEntitlement product) => product.Id;

    public static implicit operator LicenseEntitlement(string product) => new() { Id = product };

    public static implicit operator LicenseEntitlement(AvaloniaLicenseSubscription subscription) =>
        new() { Id = "product:" + subscription.ToString().ToLowerInvariant() };
}

/// <summary>
/// Holds a platform name. An "any" entry, in any case, allows every platform.
/// </summary>
internal class Platform2
{
    public const string Any = "any";

    /// <summary>
    /// Identifies the platform (for example: windows, macos, linux, android, ios)
    /// </summary>
    public string? Name { get; set; }

    /// <inheritdoc />
    public override string ToString() => Name;

    public static implicit operator string?(Platform2 product) => product.Name;

    public static implicit operator Platform2(string product) => new() { Name = product };
}

/// <summary>
/// Entry of a project-limited license. ValidateApp compares EntryAssemblyName ignoring case and
/// MacOSAppId exactly.
/// </summary>
internal class ApplicationEntry
{
    /// <summary>
    /// The app's entry assembly name.
    /// </summary>
    public string? EntryAssemblyName { get; set; }

    /// <summary>
    /// The application's bundle identifier when running on MacOS.
    /// </summary>
    public string? MacOSAppId { get; set; }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.Append("{ ");

        // Null fields are omitted, so an entry with both null prints "{  }".
        if (EntryAssemblyName != null)
            builder.Append($"{nameof(EntryAssemblyName)} = {EntryAssemblyName}");

        if (MacOSAppId != null)
        {
            if (EntryAssemblyName != null) builder.Append(", ");
            builder.Append($"{nameof(MacOSAppId)} = {MacOSAppId}");
        }

        builder.Append(" }");

        return builder.ToString();
    }
}
