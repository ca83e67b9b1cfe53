using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

/// <summary>Local SQLite database files the data source opens.</summary>
public class SQLiteHelperTests
{
    [Fact]
    public void AnEmptyDatabaseWithoutPasswordIsNotPasswordProtected()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        File.WriteAllBytes(path, []);
        try
        {
            Assert.False(SQLiteHelper.IsPasswordProtected(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
