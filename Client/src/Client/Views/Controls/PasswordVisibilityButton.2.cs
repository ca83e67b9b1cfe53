/*
 * Shows an icon and tooltip that match whether a paired password is shown. InitButton gives any
 * Gtk.Button the hidden-state icon and reveal tooltip and drops the pinkBackground class;
 * UpdateVisibility swaps the icon and tooltip later.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using System;

namespace Client.Views.Controls
{
    public class PasswordVisibilityButton : Gtk.Button
    {
        public PasswordVisibilityButton() : base()
        {
            Relief = Gtk.ReliefStyle.None;
            InitButton(this);
        }

        public PasswordVisibilityButton(IntPtr raw) : base(raw)
        {
            InitButton(this);
            UpdateVisibility(false);
        }

        /// <summary>
        /// Applies the same setup to a plain button wrapping the raw handle, without making it a
        /// PasswordVisibilityButton.
        /// </summary>
        public static void Init(IntPtr raw)
        {
            var normalButton = new Gtk.Button(raw);
            InitButton(normalButton);
        }

        public static void InitButton(Gtk.Button btn)
        {
            var img = ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.Auto);
            btn.Image = new Gtk.Image() { Pixbuf = img.ToPixbuf() };
            btn.TooltipText = UIResources.lblRevealPassword;
            btn.StyleContext.RemoveClass("pinkBackground");
        }

        public void UpdateVisibility(bool visibility)
        {
            // Replacing the Pixbuf relies on Image being the Gtk.Image that InitButton set.
            if (visibility)
            {
                var img = ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff, ImagePaletteType.Auto);
                (base.Image as Gtk.Image).Pixbuf = img.ToPixbuf();
                this.TooltipText = UIResources.lblHidePassword;
            }
            else
            {
                var img = ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.Auto);
                (base.Image as Gtk.Image).Pixbuf = img.ToPixbuf();
                this.TooltipText = UIResources.lblRevealPassword;
            }
        }
    }
}
