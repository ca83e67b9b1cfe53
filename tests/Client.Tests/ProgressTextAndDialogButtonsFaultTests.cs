using System.Reflection;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Tests;

/// <summary>
/// The data source information's usage text (DataSourceInfoViewController.GetProgressDisplayText) and the dialog
/// window's button widths when its content asks for another size (DialogWindowController).
/// </summary>
public class ProgressTextAndDialogButtonsFaultTests
{
    static string Progress(int value, int maxValue, DataSourceInfoUnitDisplayType type) =>
        (string)typeof(DataSourceInfoViewController).GetMethod("GetProgressDisplayText", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { value, maxValue, type });

    [Fact]
    public void ThePercentAndUnitTextOpensTheParenthesisItCloses()
    {
        var percent = string.Format("{0}%", 50m / 200m * 100);

        Assert.Equal($"{percent} ({StringUtils.FormatKiloByteToString(50)} / {StringUtils.FormatKiloByteToString(200)})",
            Progress(50, 200, DataSourceInfoUnitDisplayType.PercentAndUnit));
    }

    [Fact]
    public void ANoLimitMaximumReadsUnlimitedAndAZeroUsageReadsAsASize()
    {
        Assert.Equal($"{StringUtils.FormatKiloByteToString(300)} / {UIResources.UnlimitedV}", Progress(300, 0, DataSourceInfoUnitDisplayType.Unit));
        Assert.Equal($"{StringUtils.FormatKiloByteToString(0)} / {StringUtils.FormatKiloByteToString(200)}", Progress(0, 200, DataSourceInfoUnitDisplayType.Unit));
    }

    [Fact]
    public void ResizingTheDialogAgainKeepsOneWidthConstraintOnTheOkAndCancelButtons()
    {
        var window = DialogHelper.GetDialogWindowForViewController(new SkipStopReplaceViewController("report.txt", true));
        var resize = typeof(DialogWindowController).GetMethod("View_PreferredSizeChanged", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(CGSize), typeof(bool) })!;

        resize.Invoke(window, new object[] { new CGSize(400, 300), false });
        var once = (window.OKButton.Constraints.Length, window.CancelButton.Constraints.Length);
        resize.Invoke(window, new object[] { new CGSize(500, 320), false });

        Assert.Equal(once, (window.OKButton.Constraints.Length, window.CancelButton.Constraints.Length));
    }
}
