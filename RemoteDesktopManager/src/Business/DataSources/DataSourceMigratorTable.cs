/*
 * Describes one table to migrate: its name, its columns, whether it has an identity column, its
 * schema (dbo unless set) and its progress.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class DataSourceMigratorTable
{
    #region Constructors

    public DataSourceMigratorTable(string name)
    {
        Name = name;
    }

    #endregion

    #region Properties

    public DataSourceMigratorColumn[] Columns { get; set; }
    public bool HasIdentity { get; set; }
    public string Name { get; set; }
    public string Schema { get; set; } = "dbo";
    public int Progress { get; set; }

    #endregion
}
