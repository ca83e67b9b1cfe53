using Client;

namespace Client.Tests;

public class EnumHelperTests
{
    [Fact]
    public void EnumListsUseCallerLabelsDropExcludedValuesAndKeepTheCacheWhole()
    {
        var helper = new EnumHelper();
        var labels = Enum.GetValues<DayOfWeek>().ToDictionary(d => d, d => d.ToString()[..3]);

        var values = helper.GetValues(new[] { DayOfWeek.Sunday }, labels).ToList();
        Assert.Equal(6, values.Count);
        Assert.DoesNotContain(values, v => v.Value == (int)DayOfWeek.Sunday);
        Assert.Equal("Mon", values.Single(v => v.Value == (int)DayOfWeek.Monday).Text);

        values.Clear();
        Assert.Equal(7, helper.GetValues(labels).Count());
        Assert.Equal(DayOfWeek.Tuesday, helper.GetValue<DayOfWeek>("Tue"));
        Assert.Throws<InvalidOperationException>(() => helper.GetValue<DayOfWeek>("no such text"));
        Assert.Throws<ArgumentException>(() => helper.GetValues<int>().ToList());
    }
}
