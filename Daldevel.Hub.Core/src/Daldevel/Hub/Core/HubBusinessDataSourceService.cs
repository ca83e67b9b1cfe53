namespace Daldevel.Hub.Core;

/// <summary>
/// The Hub data source's shared working state: the vault its entry conversions currently write into.
/// </summary>
public class HubBusinessDataSourceService
{
    public string RepositoryID { get; set; }
}
