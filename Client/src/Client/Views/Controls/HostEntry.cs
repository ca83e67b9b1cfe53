/*
 * A text entry for a host name, with a host icon in front and a "more" icon at the end. Pressing
 * the icon opens a host picker and copies the chosen host into the text.
 */
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;

namespace Client.Views.Controls
{
    public class HostEntry : Entry
    {
        public HostEntry()
        {
            Sensitive = true;
            Visible = true;
            // The primary icon is not activatable, so the IconPress handler below, which does not
            // check which icon was pressed, is meant for the secondary icon.
            PrimaryIconActivatable = false;
            PrimaryIconPixbuf = ImageResources.GetSvgSmallImage(SvgNames.Host, ImagePaletteType.Auto);
            SecondaryIconActivatable = true;
            SecondaryIconSensitive = true;
            SecondaryIconPixbuf = ImageResources.GetSvgSmallImage(SvgNames.More, ImagePaletteType.Auto);
            this.IconPress += OnSecondaryIconActivated;
        }

        private void OnSecondaryIconActivated(object sender, IconPressArgs args)
        {
            var selectedHost = UIManager.SelectHost();
            // A cancelled pick (null) leaves the current text unchanged.
            if (selectedHost is null)
            {
                return;
            }

            Text = selectedHost;
        }
    }
}
