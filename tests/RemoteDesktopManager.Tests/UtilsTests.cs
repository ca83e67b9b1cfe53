using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace RemoteDesktopManager.Tests;

public class UtilsTests
{
    [Fact]
    public void ArrayHelpersTreatNullAsEmpty()
    {
        Assert.True(ArrayUtils.IsNullOrEmpty<string>(null));
        Assert.True(Array.Empty<int>().IsNullOrEmpty());
        Assert.False(new[] { 1 }.IsNullOrEmpty());
        Assert.Equal(["a"], ArrayUtils.AddToArray(null, "a"));
        Assert.Equal(["a", "b", "c"], ArrayUtils.Concat(["a"], null, ["b", "c"]));
        Assert.Equal(-1, ArrayUtils.IndexOf(null, "a"));
        Assert.Equal(["a"], ArrayUtils.FilterOutNull(new[] { null, "a", null }));
    }

    [Fact]
    public void DayAndMonthBoundsCoverTheWholePeriod()
    {
        var date = new DateTime(2024, 2, 10, 15, 30, 0);

        Assert.Equal(new DateTime(2024, 2, 10), DateUtils.GetStartOfDay(date));
        Assert.Equal(new DateTime(2024, 2, 11).AddTicks(-1), DateUtils.GetEndOfDay(date));
        Assert.Equal(new DateTime(2024, 3, 1).AddTicks(-1), DateUtils.GetEndOfMonth(date));
        Assert.Equal(new DateTime(2024, 1, 1), DateUtils.GetStartOfLastMonth(date));
        Assert.Equal(new DateTime(2024, 2, 1).AddTicks(-1), DateUtils.GetEndOfLastMonth(date));
        Assert.Equal("26:01:02.003", DateUtils.FormatMilliseconds(new TimeSpan(1, 2, 1, 2, 3)));
    }

    [Fact]
    public void UtcConversionTakesUnspecifiedDatesAsUtc()
    {
        var utc = new DateTime(2024, 6, 1, 12, 0, 0, DateTimeKind.Unspecified);

        Assert.Equal(DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime(), DateUtils.ConvertUtcToLocalTime(utc));
        Assert.Null(DateUtils.ConvertUtcToLocalTime((DateTime?)null));
    }

    private enum Kind { None, Rdp, Ssh }

    [Fact]
    public void DataRowValuesFallBackToTheDefaultForNullAndMissingColumns()
    {
        var table = new DataTable();
        table.Columns.Add("ID", typeof(string));
        table.Columns.Add("Type", typeof(int));
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Created", typeof(DateTime));
        var id = Guid.NewGuid();
        var row = table.Rows.Add(id.ToString(), 2, DBNull.Value, DBNull.Value);

        Assert.Equal(id, row.GetGuid("ID"));
        Assert.Equal(Kind.Ssh, row.GetValueEx<Kind>("Type"));
        Assert.Null(row.GetString("Name"));
        Assert.Equal(string.Empty, row.StringOrEmpty("Name"));
        Assert.Null(row.GetDateTime("Created"));
        Assert.Equal(7, row.GetInt("NotInThisSchema", 7));
        Assert.True(row.BoolOrDefault("NotInThisSchema", true));
        Assert.Throws<FormatException>(() => row.GetValueEx<int>("ID"));
    }

    [Fact]
    public void TextConversionsGiveEmptyValuesForBadText()
    {
        var id = Guid.NewGuid();

        Assert.Equal(id, id.ToString().ToGuid());
        Assert.Equal(Guid.Empty, "not a guid".ToGuid());
        Assert.Equal(Guid.Empty, ((string)null).ToGuid());
        Assert.Null("".ToGuidNullable());
        Assert.Equal(Kind.Rdp, "rdp".ToEnum(Kind.None));
        Assert.Equal(Kind.None, "telnet".ToEnum(Kind.None));
    }

    [Fact]
    public void TheDatabaseIsReplacedWhenKeysFollowASpace()
    {
        Assert.Equal("Server=srv;Database=master;", SqlClientUtils.ChangeConnectionStringDatabase("Server=srv; Database=App", "master"));
    }
}
