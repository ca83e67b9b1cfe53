using Daldevel.Utils;

namespace RemoteDesktopManager.Tests;

public class StringUtilsTests
{
    [Theory]
    [InlineData("abcdefghij", 10, true, "abcdefghij")]
    [InlineData("abcdefghijk", 10, true, "abcdefg...")]
    [InlineData("abcdefghijk", 10, false, "abcdefghij")]
    [InlineData(null, 10, true, null)]
    public void TruncKeepsTheResultWithinTheLength(string value, int length, bool ellipsis, string expected)
    {
        Assert.Equal(expected, StringUtils.Trunc(value, length, ellipsis));
    }

    [Theory]
    [InlineData("Servers", "Servers\\")]
    [InlineData("Servers\\", "Servers\\")]
    [InlineData("ftp/dir/", "ftp/dir/")]
    [InlineData("", "")]
    [InlineData(null, "")]
    public void EnsureTraillingSlashAddsOneBackslashOnlyWhenMissing(string value, string expected)
    {
        Assert.Equal(expected, value.EnsureTraillingSlash());
    }

    [Theory]
    [InlineData("\"C:\\Program Files\\app.exe\"", "C:\\Program Files\\app.exe")]
    [InlineData("\"", "\"")]
    [InlineData("no quotes", "no quotes")]
    public void RemoveQuotesRemovesOnlyAFullPair(string value, string expected)
    {
        Assert.Equal(expected, StringUtils.RemoveQuotes(value));
    }

    [Theory]
    [InlineData("script.sh", false, "script.sh")]
    [InlineData("my script.sh", false, "\"my script.sh\"")]
    [InlineData("script.sh", true, "\"script.sh\"")]
    [InlineData("\"quoted\"", true, "\"quoted\"")]
    public void EnsureQuoteQuotesOnceAndOnlyWhenAsked(string value, bool always, string expected)
    {
        Assert.Equal(expected, StringUtils.EnsureQuote(value, always));
    }

    [Fact]
    public void TrimStartAndTrimEndRemoveOnlyAPrefixOrSuffixIgnoringCase()
    {
        Assert.Equal("host/path", StringUtils.TrimStart("HTTPS://host/path", "https://"));
        Assert.Equal("http://host", StringUtils.TrimStart("http://host", "https://"));
        Assert.Equal("10.0.0.1", StringUtils.TrimEnd("10.0.0.1/32", "/32"));
        Assert.Null(StringUtils.TrimEnd(null, "/32"));
    }

    [Theory]
    [InlineData("https://pmp.example.com/api", 7272, "https://pmp.example.com:7272/api")]
    [InlineData("https://pmp.example.com", 7272, "https://pmp.example.com:7272")]
    [InlineData("https://pmp.example.com:8443/api", 7272, "https://pmp.example.com:8443/api")]
    [InlineData("https://pmp.example.com", 0, "https://pmp.example.com")]
    public void AddPortToURLPutsThePortAfterTheHostUnlessOneIsThere(string url, int port, string expected)
    {
        Assert.Equal(expected, StringUtils.AddPortToURL(url, port));
    }

    [Fact]
    public void LineHelpersHandleEveryLineBreak()
    {
        Assert.Equal(["a", "b", "c", ""], StringUtils.SplitLines("a\r\nb\nc\r"));
        Assert.Empty(StringUtils.SplitLines(null));
        Assert.Equal("a", StringUtils.FirstLine("a\nb"));
        Assert.Equal("a\r\nb\r\nc", StringUtils.ReplaceXmlLine("a\nb\r\nc"));
    }

    [Fact]
    public void HashAndHexFormsAreStable()
    {
        Assert.Equal(StringUtils.GetHashCode32("entry"), StringUtils.GetHashCode32("entry"));
        Assert.NotEqual(StringUtils.GetHashCode32("entry"), StringUtils.GetHashCode32("entrz"));
        Assert.Equal(unchecked((int)2166136261), StringUtils.GetHashCode32(null));

        var id = Guid.NewGuid();
        Assert.Equal(id, StringUtils.FromHexString(StringUtils.ToHexString(id)));
        Assert.Equal(Guid.Empty, StringUtils.FromHexString("not hex"));
    }

    [Fact]
    public void SecureStringsRoundTripAndEmptyCountsAsEmpty()
    {
        Assert.Equal("p@ss", "p@ss".ToSecureString().FromSecureString());
        Assert.True(StringUtils.EmptySecureString.IsNullOrEmpty());
        Assert.Equal(string.Empty, StringUtils.FromSecureString(null));
    }

    [Fact]
    public void SizesUseTheLargestUnitAtLeastOne()
    {
        Assert.Equal((512).ToString() + " KB", StringUtils.FormatKiloByteToString(512));
        Assert.Equal((1.5).ToString("0.##") + " MB", StringUtils.FormatKiloByteToString(1536));
        Assert.Equal("1 GB", StringUtils.FormatKiloByteToString(1024 * 1024));
    }
}
