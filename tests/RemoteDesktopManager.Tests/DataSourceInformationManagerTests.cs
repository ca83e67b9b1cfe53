using System.Globalization;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class DataSourceInformationManagerTests
{
    [Fact]
    public void ABarChartWidthIsWrittenWithADecimalPointUnderACommaLocale()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            var sb = new StringBuilder();
            DataSourceInformationManager.AddRowBarChart(sb, "Entries", 37.46, "37 / 100");

            Assert.Contains(@"style=""width: 37.5%; """, sb.ToString());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
