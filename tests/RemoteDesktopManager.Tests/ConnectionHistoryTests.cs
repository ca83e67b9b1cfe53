using System.Data;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class ConnectionHistoryTests
{
    [Fact]
    public void HistoryRowsReadTheirAttachmentVersionAndDescriptionFromTheirColumns()
    {
        var table = new DataTable();
        foreach (var (name, type) in new[] { ("HistoryType", typeof(string)), ("ID", typeof(int)), ("ConnectionID", typeof(Guid)), ("ConnectionType", typeof(int)),
            ("Name", typeof(string)), ("CreationDate", typeof(DateTime)), ("ModifiedDate", typeof(DateTime)), ("Description", typeof(string)), ("AttachmentHistoryID", typeof(int)) })
        {
            table.Columns.Add(name, type);
        }

        var id = Guid.NewGuid();
        var created = new DateTime(2024, 3, 5, 14, 30, 0);
        table.Rows.Add("U", 7, id, 1, "Web", created, created.AddDays(1), "renamed", 42);
        table.Rows.Add("D", 8, id, 1, "Web", created, created.AddDays(2), DBNull.Value, DBNull.Value);

        var rows = LogConverterHelper.ToConnectionHistoryEntities(table);

        Assert.Equal((7, id, "renamed", 42, created.AddDays(1)), (rows[0].ID, rows[0].ConnectionID, rows[0].Description, rows[0].AttachmentHistoryID, rows[0].ModifiedDate));
        Assert.Equal(created, rows[0].CreationDate);
        Assert.Null(rows[1].AttachmentHistoryID);
        Assert.Null(rows[1].Description);
        Assert.Empty(LogConverterHelper.ToConnectionHistoryEntities(null));
    }
}
