using System.Data;
using Daldevel.RemoteDesktopManager.Business;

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
}
