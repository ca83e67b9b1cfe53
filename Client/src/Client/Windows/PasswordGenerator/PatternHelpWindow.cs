/*
 * Modal dialog that shows the password pattern help. It reads an HTML resource text, loads it into
 * a WebView packed into the builder's box, and on Close responds and disposes itself.
 */
using System;
using Client.Controls;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.PasswordGenerator
{
    public class PatternHelpWindow : BaseModalDialog
    {
#pragma warning disable 649, 169
        [Builder.Object] private readonly Box box;
#pragma warning restore 649, 169

        private readonly WebView webHelp;

        public PatternHelpWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PatternHelpWindow(Builder builder) : base(builder.GetRawOwnedObject("PatternHelpWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.webHelp = new WebView(false);
            string htmlText = ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.HelpPasswordPattern.htm");
            this.webHelp.LoadHtml(htmlText);

            // Expand and fill let the web view take all the box's space.
            this.box.PackStart(this.webHelp, true, true, 0);

            this.ShowAll();
        }

        private void OnClose(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Close);
			base.Dispose();
		}
    }
}
