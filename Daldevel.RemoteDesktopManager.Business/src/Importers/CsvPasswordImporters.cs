using System;
using System.Linq;

#if RDM_BLAZOR
using Daldevel.RDM.Blazor.Ui.Properties;
#else
using Daldevel.RemoteDesktopManager.Properties;
#endif

namespace Daldevel.RemoteDesktopManager.Business.Importers;

public sealed class DashlaneCsvImporter : CsvPasswordImporter
{
	public DashlaneCsvImporter(ICsvPasswordImporterExecutionContext context)
		: base(context)
	{
	}

	public override bool HasHeader => false;

	protected override string[] GetDynamicHeader()
	{
		// Dashlane does not provide a row header, RDM has to assume it
		return ["username", "username2", "username3", "title", "password", "note", "url", "category", "otpSecret"];
	}

	protected override CsvImportMapping GetMapping(string[] csvHeader)
	{
		return new CsvImportMapping("title", "url", "username", "password", "note");
	}
}

public sealed class EnPassImporter : CsvPasswordImporter
{
    public EnPassImporter(ICsvPasswordImporterExecutionContext context)
        : base(context)
    {
    }

    public override char EscapeCharacter => '\"';

    public override bool HasHeader => true;

    public override char Separator => ',';

    protected override CsvImportMapping GetMapping(string[] csvHeader)
    {
        if (csvHeader == null || csvHeader.Length == 0)
            return null;

        string name = FindColumn(csvHeader, "Title", "Name");
        string url = FindColumn(csvHeader, "URL", "Website", "Url");
        string user = FindColumn(csvHeader, "Username", "Login", "User");
        string pass = FindColumn(csvHeader, "Password", "Pass");
        string note = FindColumn(csvHeader, "Notes", "Note", "Description");

        return new CsvImportMapping(
            name ?? csvHeader[0],
            url ?? string.Empty,
            user ?? string.Empty,
            pass ?? string.Empty,
            note ?? string.Empty);
    }

    private static string? FindColumn(string[] headers, params string[] candidates)
    {
        return candidates
            .Select(candidate => headers.FirstOrDefault(h => h.Equals(candidate, StringComparison.OrdinalIgnoreCase)))
            .FirstOrDefault(match => match != null);
    }
}

public sealed class DataVaultCsvImporter : CsvPasswordImporter // CSV without header
{
	public DataVaultCsvImporter(ICsvPasswordImporterExecutionContext context)
		: base(context)
	{
	}

	public override bool HasHeader => false;

	private const int NameIdx = 0;
	private const int UrlIdx = 1;
	private const int UserNameIdx = 2;
	private const int PasswordIdx = 3;
	private const int DescriptionIdx = 4;

	public override CsvRow TransformCsvFormat(CsvRow row)
	{
		var transformedRow = new CsvRow(5); // max field needed with the mapping

		if (string.IsNullOrEmpty(row.Values[0]))
			return new CsvRow(1);

		transformedRow.SetValue(NameIdx, row.Values[0]);

		for (int i = 1; i < row.Values.Length; i++)
		{
			var field = GenericLoginCsvImporter.MapNameToStandardField(row.Values[i], true, out _);
			if (!string.IsNullOrEmpty(field))
			{
				i++;
				if (i < row.Values.Length)
				{
					if (field == "Url")
					{
						transformedRow.SetValue(UrlIdx, row.Values[i]);
					}
					else if (field == "UserName")
					{
						transformedRow.SetValue(UserNameIdx, row.Values[i]);
					}
					else if (field == "Password")
					{
						transformedRow.SetValue(PasswordIdx, row.Values[i]);
					}
					else if (field == "Description")
					{
						transformedRow.SetValue(DescriptionIdx, row.Values[i]);
					}
				}
			}
		}

		return transformedRow;
	}

	protected override string[] GetDynamicHeader()
	{
		// DataVault does not provide a row header, RDM has to add it based on the mapping
		return ["Name", "Url", "UserName", "Password", "Description"];
	}

	protected override CsvImportMapping GetMapping(string[] csvHeader)
	{
		return new CsvImportMapping("Name", "Url", "UserName", "Password", "Description");
	}
}
