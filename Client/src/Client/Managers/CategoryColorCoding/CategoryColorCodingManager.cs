/*
 * Opens the color coding management sheet. Only when the sheet closes with OK does it refresh the
 * connections of the current UI engine, so the saved color coding shows in the list.
 */
using Client.Views.ColorCoding;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.CategoryColorCoding;

namespace Client.Managers.CategoryColorCoding;

internal static class CategoryColorCodingManager
{
    public static void ShowManageColorCodingDialog()
    {
        var controller = new ManageColorCodingViewController();
        var dialogResult = DialogHelper.RunSheetForController(controller);

        if (dialogResult == System.Windows.Forms.DialogResult.OK)
        {
            ActionManager.RefreshConnections(EngineCurrencyManager.CurrentUIEngine,
                false,
                false,
                true);
        }
    }
}
