/*
 * A borderless button shows an eye icon and a reveal or hide tooltip for a password field.
 * InitButton puts the icon and tooltip on any Button and removes the pinkBackground style class.
 * UpdateVisibility then swaps the icon and tooltip: true means the text is shown and the button
 * now offers to hide it.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls
{
    public class PasswordVisibilityButton : Button
    {
        public PasswordVisibilityButton()
        {
            this.Relief = ReliefStyle.None;
            InitButton(this);
        }
        
        public PasswordVisibilityButton(System.IntPtr raw) : base(raw)
        {
            InitButton(this);
            this.UpdateVisibility(false);
        }

        public static void Init(System.IntPtr raw)
        {
            InitButton(new Button(raw));
        }

        public static void InitButton(Button btn)
        {
            btn.Image = new Image()
            {
                Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.System)
            };
            btn.TooltipText = UIResources.lblRevealPassword;
            btn.StyleContext.RemoveClass("pinkBackground");
        }

        /// <summary>
        /// Casts Image to Gtk.Image, so it depends on InitButton having set one first.
        /// </summary>
        public void UpdateVisibility(bool visibility)
        {
            if (visibility)
            {
                ((Image)this.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.VisibilityOff, ImagePaletteType.System);
                this.TooltipText = UIResources.lblHidePassword;
            }
            else
            {
                ((Image)this.Image).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.System);
                this.TooltipText = UIResources.lblRevealPassword;
            }

        }
    }
}
