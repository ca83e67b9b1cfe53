using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The generic CSV import for a caller with its own host services: it runs
/// <see cref="CsvImportManager.Import"/> and logs an I/O failure through the context.
/// </summary>
public sealed class CsvImportService(ICsvImportServiceExecutionContext context)
{
    public CsvImportResult Import(CsvImportSettings settings)
    {
        var result = CsvImportManager.Import(new CsvImportManager.CsvImportSettings
        {
            ConnectionType = settings.ConnectionType,
            CsvFilePath = settings.CsvFilePath,
            CsvPasteValue = settings.CsvPasteValue,
            Delimiter = settings.Delimiter,
            ForceUseGroup = settings.ForceUseGroup,
            Group = settings.Group,
            HasHeader = settings.HasHeader,
            ImportMappings = settings.ImportMappings.Select(m => new CsvImportManager.CsvImportMapping { ImportProperty = m.ImportProperty ?? default, MappingField = m.MappingField }).ToArray(),
            IsUsingFilePath = settings.IsUsingFilePath,
            TemplateId = settings.TemplateId,
        });
        if (result.ErrorMessage != null)
            context.LogSilentErrorWithoutErrorHandling(new Exception(result.ErrorMessage));
        return new CsvImportResult
        {
            Connections = result.Connections ?? [],
            ErrorLines = result.ErrorLines ?? [],
            ErrorMessage = result.ErrorMessage,
            ParseCount = result.ParseCount,
            SkippedLines = result.SkippedLines ?? [],
        };
    }
}
