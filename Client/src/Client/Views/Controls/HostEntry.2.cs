/*
 * A text entry with a host icon at the start and a clickable icon at the end that opens the
 * application's host picker and puts the chosen host into the text.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    // Custom Gtk Entry to add events like the button to select hosts
    public class HostEntry : Entry
    {
        public HostEntry()
        {
            Sensitive = true;
            Visible = true;
            PrimaryIconActivatable = false;

            PrimaryIconPixbuf = (Gdk.Pixbuf)ImageResources.SessionHostSmall;
            SecondaryIconActivatable = true;
            SecondaryIconSensitive = true;
            SecondaryIconPixbuf = (Gdk.Pixbuf)ImageResources.RibbonMoreSmall;

            IconPress += OnSecondaryIconActivated;
        }

        private void OnSecondaryIconActivated(object sender, IconPressArgs args)
        {
            var host = UIManager.SelectHost();
            // A null result keeps the existing text.
            if (host is null)
                return;

            Text = host;
        }
    }
}
