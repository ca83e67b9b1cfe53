using System;
using System.Collections.Generic;
using System.Linq;
using Client.Windows.Select;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's pickers that the windows of Client.Windows call (static extension members
    /// of the core UIManager, moved whole from the GTK UIManager.cs): the image folder and the
    /// password list entry.
    /// </summary>
    internal static class UIManagerClientWindows
    {
        extension(UIManager)
        {
            public static string ShowBrowseImageFolderWindow()
            {
                using (var window = new SelectImageFolderWindow())
                {
                    var response = window.Run();
                    if (response != (int)ResponseType.Ok)
                    {
                        return string.Empty;
                    }
            
                    return window.SelectedFolder;             
                }
            }

            public static ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential)
            {
                // A null sequence is shown as an empty list.
                using (var window = new SelectPasswordListEntryWindow(passwords?.ToArray() ?? Array.Empty<PasswordListItem>(), owner, credential))
                {
                    var response = window.Run();
                    if (response != (int) ResponseType.Ok)
                    {
                        return new SelectPasswordListEntryResult(){ Canceled = true};
                    }
                
                    return new SelectPasswordListEntryResult() { Canceled = false, Result = window.CurrentItem};
                }
            }
        }

        private class SelectPasswordListEntryResult : ISelectPasswordListEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordListItem Result { get; set; }
        }
    }
}
