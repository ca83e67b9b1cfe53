using Client.Views.Controls;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>A script of three lines put into the code editor gets one line number a line, numbered 1 to 3.</summary>
    [Fact]
    public void TheCodeEditorNumbersEveryLineOfAScriptPutIntoIt()
    {
        Start();
        var numbers = gtk.Run(() =>
        {
            var editor = new CodeEditor("") { Source = "first\nsecond\nthird" };
            var texts = Field<Gtk.Box>(editor, "boxLineNumbers").Children.Select(l => ((ColorLabel)l).Text).ToArray();
            editor.Destroy();
            return texts;
        });

        Assert.Equal(["1", "2", "3"], numbers);
    }

    /// <summary>A Company column saved in the tree's column layout comes back as the Company column.</summary>
    [Fact]
    public void TheTreesCompanyColumnIsSavedAndLoadedAsCompany()
    {
        var company = ConnectionTreeView.ColumnTitleDictionary[ConnectionTreeView.ConnectionTreeViewColumnID.Company];

        Assert.Equal(company, ConnectionTreeView.ColumnNameToColumnTitle(ConnectionTreeView.ColumnTitleToColumnName(company)));
    }
}
