/*
 * Modal dialog that asks for a new favorite folder name under a given parent folder. It only
 * responds OK when no folder with that name already exists there. The caller reads the typed name
 * back through Folder once the dialog has responded.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Manager = Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class NewFavoriteFolderWindow:BaseModalDialog
    {
#pragma warning disable 649
        [Builder.ObjectAttribute] private readonly Gtk.Entry txtFolderName;
#pragma warning restore 649
        private readonly string currentCustomFolder;

        public NewFavoriteFolderWindow(string currentCustomFolder)
            : this(currentCustomFolder, BuilderHelper.CreateBuilder())
        {

        }

        private NewFavoriteFolderWindow(string currentCustomFolder, Builder builder) : base(builder.GetRawOwnedObject("NewFavoriteFolderWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.currentCustomFolder = currentCustomFolder;
        }
        
        public string Folder => txtFolderName.Text;

        private void OnOk(object sender, EventArgs args)
        {
            // The existence check joins the parent folder, given a trailing slash, with the typed
            // name, so "Work" plus "Servers" is checked as Work followed by a slash and Servers.
            if (FavoriteManager.FolderExists(currentCustomFolder.EnsureTraillingSlash() + Folder))
            {
                UIManager.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
                // On a duplicate no response is sent, so the dialog stays open and the user can
                // change the name.
                return;
            }
            Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }
    }
}
