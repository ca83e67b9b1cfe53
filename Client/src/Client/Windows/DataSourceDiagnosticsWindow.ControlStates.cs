using System.Collections;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows;

public partial class DataSourceDiagnosticsWindow
{
    /// <summary>
    /// Each check's label shows how many problems it found (failures counted as "n failed"), and its
    /// status image is shown only when there are some.
    /// </summary>
    private void SetControlStates()
    {
        ShowCount(lblDeserializationCount, imgDeserializationStatus, deserializationErrorList, true);
        ShowCount(lblDuplicateFoldersCount, imgDuplicateFoldersStatus, duplicateGroupList, false);
        ShowCount(lblEncryptionCount, imgEncryptionStatus, encryptionErrorList, true);
        ShowCount(lblVirtualFoldersCount, imgVirtualFoldersStatus, virtualFolderList, false);
    }

    private static void ShowCount(Gtk.Label label, Gtk.Image image, ICollection items, bool failures)
    {
        label.Text = items.Count == 0 ? string.Empty : failures ? $"{items.Count} {UIResources.lblFailed}" : items.Count.ToString();
        image.Visible = items.Count > 0;
    }
}
