using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace RemoteDesktopManager.Tests;

public class DataRowHelperFaultTests
{
    private static DataRow DeletedRow()
    {
        var table = new DataTable();
        table.Columns.Add("Count", typeof(int));
        table.Columns.Add("When", typeof(DateTime));
        var row = table.Rows.Add(5, new DateTime(2020, 1, 2));
        table.AcceptChanges();
        row.Delete();
        return row;
    }

    [Fact]
    public void FieldsOfADeletedRowGiveTheDefaultInsteadOfThrowing()
    {
        var row = DeletedRow();

        Assert.Equal(7, DataRowHelper.GetIntField(row, "Count", 7));
        Assert.Null(DataRowHelper.GetNullableIntField(row, "Count"));
        Assert.Equal(DateTime.MinValue, DataRowHelper.GetDateTimeField(row, "When"));
        Assert.Null(DataRowHelper.GetNullableDateTimeField(row, "When"));
    }

    [Fact]
    public void AScanConfigurationNeverModifiedLoadsWithoutAModifiedDate()
    {
        var table = new DataTable();
        table.Columns.Add("CreatedDate", typeof(DateTime));
        table.Columns.Add("ModifiedDate", typeof(DateTime));
        var row = table.Rows.Add(new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc), DBNull.Value);

        Assert.Null(new InventoryScanConfigurationEntity(row).ModifiedDate);
    }
}
