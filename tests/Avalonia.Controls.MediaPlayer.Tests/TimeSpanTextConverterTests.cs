using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The time text of the player's theme, read back into a time.
/// </summary>
public class TimeSpanTextConverterTests
{
    [Fact]
    public void ATimeOfOneToNineHoursReadsBackFromItsText()
    {
        var time = new TimeSpan(1, 5, 9);
        foreach (IValueConverter converter in new IValueConverter[] { new TimeSpanTextConverter(), new Avalonia.Themes.Converters.TimeSpanToStringConverter() })
        {
            var text = converter.Convert(time, typeof(string), null, CultureInfo.InvariantCulture);
            Assert.Equal("1:05:09", text);
            Assert.Equal(time, converter.ConvertBack(text, typeof(TimeSpan), null, CultureInfo.InvariantCulture));
        }
    }
}
