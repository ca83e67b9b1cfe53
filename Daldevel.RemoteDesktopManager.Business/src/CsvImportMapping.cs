/*
 * Links a mapping field name, which must be set at creation, with an optional import property.
 */
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class CsvImportMapping
{
    public ImportProperty? ImportProperty { get; set; }
    public required string MappingField { get; set; }
}
