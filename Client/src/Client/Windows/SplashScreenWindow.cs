/*
 * Builds and immediately shows an undecorated 600 by 400 splash window, modal and transient for
 * the given parent, holding the splash logo loaded from embedded resources.
 */
using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    public class SplashScreenWindow : Window
    {
        public SplashScreenWindow(Gtk.Window parent) : base(WindowType.Toplevel)
        {
            // AppPaintable together with the screen's RGBA visual lets the window be drawn with
            // per-pixel transparency where the screen supports it.
            this.AppPaintable = true;
            this.Decorated = false;
            this.Modal = true;
            this.TransientFor = parent;
            this.SetDefaultSize(600, 400);
            this.TypeHint = Gdk.WindowTypeHint.Splashscreen;
            this.Visual = this.Screen.RgbaVisual;
            this.WindowPosition = WindowPosition.Center;
            this.Icon = Gdk.Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.icns"));
            
            this.Add(Image.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.SplashScreenLogo.png")));
            this.ShowAll();
        }
        
    }
}
