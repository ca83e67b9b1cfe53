/*
 * Holds the options for a CSV import as public fields: file path or pasted text, delimiter (comma
 * by default), header flag, group settings, template ID and field mappings.
 */
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class CsvImportSettings
{
    public GenericCsvImportMode ConnectionType;
    public string CsvPasteValue = string.Empty;
    public required string CsvFilePath;
    public string Delimiter = ",";
    public bool ForceUseGroup;
    public string Group = string.Empty;
    public bool HasHeader;
    public CsvImportMapping[] ImportMappings = [];
    public bool IsUsingFilePath;
    public Guid TemplateId;
}
