using System.Text;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Unix directory listings as FTP and SCP servers send them.
/// </summary>
public class ListParserTests
{
    private static List<Core.ListItem> Parse(string listing)
    {
        List<Core.ListItem> items = new();
        Core.ListParser.GetListItems(Encoding.UTF8.GetBytes(listing), items);
        return items;
    }

    [Fact]
    public void UnknownMonthSkipsOnlyItsLine()
    {
        var items = Parse("-rw-r--r-- 1 u g 10 mei 14 16:02 a.txt\r\n" +
                          "-rw-r--r-- 1 u g 10 mei 14 2015 b.txt\r\n" +
                          "-rw-r--r-- 1 u g 20 Jun 14 2015 c.txt\r\n");
        Assert.Equal("c.txt", Assert.Single(items).FileName);
    }

    [Fact]
    public void LineWithoutSizeAndDateIsSkipped()
    {
        var items = Parse("-rw-r--r-- 1 u g 10 14.06.2015 a.txt\r\n" +
                          "-rw-r--r-- 1 u g 20 Jun 14 2015 c.txt\r\n");
        Assert.Equal("c.txt", Assert.Single(items).FileName);
    }
}
