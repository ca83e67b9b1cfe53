using Client.Controls;
using Client.Scaffolds;

namespace Client.Tests;

public class MultipleEnumValuesSelectorViewFaultTests
{
    // Clearing every value must not leave the old selection on the button.
    [Fact]
    public void ClearingTheValuesClearsTheTitle()
    {
        var view = new MultipleEnumValuesSelectorView(new CoreGraphics.CGRect(0, 0, 300, 22));
        view.AvailableEnumValues = new[] { Choice("Read"), Choice("Write") };
        view.EnumValues = 3;
        var button = view.Subviews.OfType<AppKit.NSButton>().Single();
        Assert.Equal("Read, Write", button.ToolTip);

        view.EnumValues = 0;
        Assert.Equal(string.Empty, button.ToolTip);
    }

    static EnumValueModel Choice(string name) => new EnumValueModel(new Daldevel.RemoteDesktopManager.Localizations.EnumValue(typeof(FileAccess), name, name));
}
