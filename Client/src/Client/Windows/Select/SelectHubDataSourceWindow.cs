/*
 * Lists the given hub services by name and URL and lets the user pick one. The UserService object
 * itself sits in the third column, and SelectedHub returns it. OK follows the selection, and
 * activating a row clicks OK when it is enabled.
 */
using System;
using Client.Helpers;
using Daldevel.Cloud.ApiWrapper.Models;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Select
{

    public class SelectHubDataSourceWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_URL = 1;
        private const int MODEL_COLUMN_ACCOUNT = 2;

        [UI] private readonly TreeView listHub = null;
        [UI] private readonly ListStore storeHub = null;
        [UI] private readonly Button butOk = null;

        public SelectHubDataSourceWindow(UserService[] userServices) : this(userServices, BuilderHelper.CreateBuilder())
        {

        }
        private SelectHubDataSourceWindow(UserService[] userServices, Builder builder) : base(builder.GetRawOwnedObject("SelectHubDataSourceWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null array leaves the list empty, so no selection can enable OK.
            if (userServices == null) { return; }

            foreach (var userService in userServices)
            {
                storeHub.AppendValues(userService.Name, userService.Url, userService);
            }
        }

        public UserService SelectedHub
        {
            get
            {
                if (!listHub.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as UserService;
            }
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = SelectedHub != null;
        }

        /// <summary>
        /// Activating a row confirms through the OK button, so any handling attached to OK runs the
        /// same way as a direct click.
        /// </summary>
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }

}
