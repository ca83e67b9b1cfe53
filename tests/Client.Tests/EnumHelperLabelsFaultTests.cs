using Client;

namespace Client.Tests;

public class EnumHelperLabelsFaultTests
{
    [Fact]
    public void ASecondCallWithOtherLabelsShowsThoseLabels()
    {
        var helper = new EnumHelper();
        helper.GetValues(Enum.GetValues<DayOfWeek>().ToDictionary(d => d, d => "first " + d)).ToList();

        var values = helper.GetValues(Enum.GetValues<DayOfWeek>().ToDictionary(d => d, d => "second " + d));

        Assert.Equal("second Monday", values.Single(v => v.Value == (int)DayOfWeek.Monday).Text);
    }
}
