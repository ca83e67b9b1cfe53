/*
 * Modal window that reports the outcome of an edit-permission check under the application name as
 * title. When editing is refused it shows a permission message and lists each connection in the
 * result's CanEditList, one per line. A null result leaves only the title.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Messages
{
    public class CanEditResultWindow : BaseModalDialog
    {
        [Client.Utils.UI] private readonly Label lblTitle;
        [Client.Utils.UI] private readonly Label lblYouDontHaveTheRight;
        [Client.Utils.UI] private readonly TextView txtConnections;

        public CanEditResultWindow(CanEditResult canEditResult) : this(canEditResult, Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private CanEditResultWindow(CanEditResult canEditResult, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("CanEditResultWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.lblTitle.Text = ApplicationManager.ApplicationName;

            if (canEditResult == null)
            {
                return;
            }

            if (!canEditResult.CanEdit)
            {
                // The lowercased edit label is inserted into the permission message, which is
                // followed by a colon.
                this.lblYouDontHaveTheRight.Text = string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", UIResources.lblEdit.ToLower());
                // The text view's container is made visible so the list appears.
                this.txtConnections.Parent.Visible = true;

                foreach (Connection connection in canEditResult.CanEditList)
                {
                    // Appends rather than assigns, so every name, including the last, ends with a
                    // newline.
                    txtConnections.Buffer.Text += connection.GetNameExpanded(this.Engine) + "\n";
                }
            }

            // When viewing is refused but editing allowed, the label is shown without the
            // edit-specific text set above.
            this.lblYouDontHaveTheRight.Visible = !canEditResult.CanView || !canEditResult.CanEdit;
        }
    }
}
