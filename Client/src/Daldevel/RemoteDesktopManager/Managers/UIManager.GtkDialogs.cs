namespace Daldevel.RemoteDesktopManager.Managers
{
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Options;
    using global::Client.Views.Controls;
    using global::Client.Windows;
    using Gtk;

    /// <summary>
    /// The GTK windows' column chooser and button message dialog, over the core UIManager.
    /// </summary>
    internal static class UIManagerGtkDialogs
    {
        extension(UIManager)
        {
            public static void ShowTreeViewColumnChooser(ListViewInfo listViewInfo, ConnectionTreeView treeView)
            {
                using (var window = new TreeViewColumnChooserWindow(listViewInfo))
                {
                    if (window.Run() != (int) ResponseType.Ok)
                    {
                        return;
                    }

                    // Chosen columns are not applied in the medium thumbnail view.
                    if (UIManager.ViewMode == ViewMode.ThumbnailMedium)
                    {
                        return;
                    }
            
                    treeView?.UpdateTreeViewColumns(window.ChosenColumns);
                }
            }

            public static int ShowActionsMessage(Daldevel.Drawing.Image image, string message, params string[] buttons)
            {
                return UIManager.ShowActionsMessageWithInformativeText(image, message, null, buttons);
            }

            public static int ShowActionsMessageWithInformativeText(Daldevel.Drawing.Image image, string message, string informativeText, params string[] buttons)
            {
                return UIManager.ShowActionsMessageWithInformativeText(image, message, informativeText, false, buttons);
            }

            /// <summary>
            /// Returns the zero-based index of the pressed button, in the order the buttons were
            /// passed. With Yes, No and Cancel, closing the window returns 2 and so reads as Cancel.
            /// </summary>
            public static int ShowActionsMessageWithInformativeText(Daldevel.Drawing.Image image, string message, string informativeText, bool vertical, params string[] buttons)
            {
                using (var dialog = new global::Client.Windows.Messages.ActionsMessageDialog(image, message, vertical, buttons) { InformativeText = informativeText})
                {
                    var result = dialog.Run();

                    // closing the dialog counts as choosing the last button.
                    return  result == (int)ResponseType.DeleteEvent ? buttons.Length - 1 : result;
                }
            }

            public static System.Windows.Forms.DialogResult ShowItemTypeSelection(Business.Connection connection)
            {
                return UIManager.ShowYesNoCancelMessage(ImageResources.ApplicationRDMLarge,
                    string.Format(Properties.MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession,
                        connection.GetNameExpanded()), Properties.UIResources.butNewSubConnection, Properties.UIResources.butNewEntry, Properties.UIResources.lblCancel);
            }
        }
    }
}
