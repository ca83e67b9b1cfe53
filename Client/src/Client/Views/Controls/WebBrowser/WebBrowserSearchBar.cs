/*
 * Search bar for a WebView: OnChange restarts the search with the current text and case option,
 * and the find buttons step through the matches. Closing, by button or by Escape, finishes the
 * search, clears the text and hides the bar.
 */
using Client.Helpers;
using Client.Controls;
using Gdk;
using Gtk;

namespace Client.Views.Controls.WebBrowser
{
    public class WebBrowserSearchBar : Box
    {
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly CheckButton chkMatchCase;
        [Builder.Object] private readonly Button butFindNext;
        [Builder.Object] private readonly Button butFindPrevious;

        private readonly WebView webView;

        public WebBrowserSearchBar(WebView webView) : this(webView, BuilderHelper.CreateBuilder())
        { }

        private WebBrowserSearchBar(WebView webView, Builder builder) : base(builder.GetRawOwnedObject(nameof(WebBrowserSearchBar)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.webView = webView;
        }

        private void CloseSearchBar()
        {
            webView.FinishSearch();
            txtSearch.Text = string.Empty;
            Hide();
        }

        /// <summary>
        /// The previous search is finished before a new one starts, so each change searches only
        /// for the current text and case setting.
        /// </summary>
        private void OnChange(object sender, System.EventArgs args)
        {
            webView.FinishSearch();
            webView.StartSearch(txtSearch.Text, chkMatchCase.Active, true, true);

            // Next and previous stay disabled while the text is empty.
            butFindNext.Sensitive = butFindPrevious.Sensitive = !string.IsNullOrEmpty(txtSearch.Text);
        }

        private void OnClose(object sender, System.EventArgs args)
        {
            CloseSearchBar();
        }

        private void OnFindPrevious(object sender, System.EventArgs args)
        {
            webView.PreviousSearch();
        }

        private void OnFindNext(object sender, System.EventArgs args)
        {
            webView.NextSearch();
        }

        private void OnKeyPress(object sender, KeyPressEventArgs args)
        {
            if (args.Event.KeyValue == (uint)Gdk.Key.Escape)
            {
                CloseSearchBar();
            }
        }
    }
}
