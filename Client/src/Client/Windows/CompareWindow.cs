/*
 * Displays supplied HTML in a WebView inside a modal dialog, with an optional title replacing the
 * default label text. When History is assigned, Previous and Next buttons appear and load HTML
 * from it. Their sensitivity follows HasPrevious and HasNext. Button states are computed on show
 * and after each navigation, so History has to be set before the dialog is shown.
 */
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    public class CompareWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Gtk.Label lblTitle;

        [Builder.Object]
        private readonly Gtk.Box box;
        
        [Builder.Object]
        private readonly Gtk.Button butPrevious;
        
        [Builder.Object]
        private readonly Gtk.Button butNext;
        
        private readonly WebView webView;

        public CompareWindow(string html, string title = null) : this(html, BuilderHelper.CreateBuilder())
        {
            // A null or empty title keeps the label text from the builder.
            if (!string.IsNullOrEmpty(title))
            {
                this.lblTitle.Text = title;
            }
        }

        private CompareWindow(string html, Builder builder) : base(builder.GetRawOwnedObject(nameof(CompareWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // Created in code and added to the builder's box; Expand lets it fill the available
            // space.
            this.webView = new WebView(false)
            {
                Expand = true,
                Visible = true
            };
            
            this.webView.LoadHtml(html);
            
            this.box.Add(this.webView);
        }

        public ICompareHtmlHistory History { get; set; }

        private void OnShown(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Without History both buttons are hidden. With it, each button is enabled only when there
        /// is a page in its direction.
        /// </summary>
        private void SetControlStates()
        {
            this.butNext.Visible = this.History != null;
            this.butPrevious.Visible = this.History != null;
            
            this.butNext.Sensitive = this.History != null && this.History.HasNext;
            this.butPrevious.Sensitive = this.History != null && this.History.HasPrevious;
        }

        /// <summary>
        /// Reached only from the Previous button, which is hidden while History is null.
        /// </summary>
        private void OnPrevious(object sender, System.EventArgs args)
        {
            this.webView.LoadHtml(this.History.GetPrevious());
            SetControlStates();
        }

        private void OnNext(object sender, System.EventArgs args)
        {
            this.webView.LoadHtml(this.History.GetNext());
            SetControlStates();
        }
    }
}
