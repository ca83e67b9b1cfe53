/*
 * Shows the result of an edit-rights check in a modal dialog. The title is the application name.
 * When editing is not allowed, a message and the expanded names of the entries in CanEditList are
 * shown, one per line. A null result leaves only the title set, and every other widget keeps its
 * builder state.
 */
using System;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Gdk;
using Gtk;
using Client.Helpers;
using Client.Utils;

using UInt32 = System.UInt32;
using EventHandler = System.EventHandler;

namespace Client.Windows.Messages
{
	public class CanEditResultWindow : BaseModalDialog
	{
        [UI] readonly Label lblTitle = null;
		[UI] readonly Label lblYouDontHaveTheRight = null;
		[UI] readonly TextView txtConnections = null;

		public CanEditResultWindow(CanEditResult canEditResult)
            : this(canEditResult, BuilderHelper.CreateBuilder())
		{
		}

        private CanEditResultWindow(CanEditResult canEditResult, Builder builder)
            : base(builder.GetRawOwnedObject("CanEditResultWindow"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            lblTitle.Text = ApplicationManager.ApplicationName;

            if (canEditResult == null)
            {
                return;
            }

            if (!canEditResult.CanEdit)
			{
                lblYouDontHaveTheRight.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblYouDontHaveTheEditRightForTheFollowingEntries + ":";
                // The text view's parent container is revealed only in the no-edit case.
                txtConnections.Parent.Visible = true;
                foreach(var connection in canEditResult.CanEditList)
				{
                    // Each name is appended with a trailing newline, building the list one line at
                    // a time.
                    txtConnections.Buffer.Text += connection.GetNameExpanded() + "\n";
                }
            }

            // The message label is shown when viewing or editing is denied. When only viewing is
            // denied, it keeps its builder text, because the text above is set only for a denied
            // edit.
            lblYouDontHaveTheRight.Visible = !canEditResult.CanView || !canEditResult.CanEdit;
        }
	}
}
