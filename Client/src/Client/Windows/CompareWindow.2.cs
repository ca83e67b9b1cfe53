/*
 * Shows an HTML comparison in a modal dialog loaded from a Gtk.Builder layout, with a WebView
 * created in code and packed into the layout's box. The public constructor creates the builder and
 * chains to the private one, which binds the widgets and handlers before the WebView is built and
 * given the first HTML. The title label is changed only when a non-empty title is passed. When
 * History is set, the previous and next buttons step through it: each step reloads the same
 * WebView and recomputes the buttons.
 */
using System;
using Client.Controls;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using GLib;

using Object = GLib.Object;

namespace Client.Windows
{
    public class CompareWindow : BaseModalDialog
    {
        [Gtk.Builder.Object] private readonly Gtk.Label lblTitle;
        [Gtk.Builder.Object] private readonly Gtk.Box box;
        [Gtk.Builder.Object] private readonly Gtk.Button butPrevious;
        [Gtk.Builder.Object] private readonly Gtk.Button butNext;

        private readonly WebView webView;

        public CompareWindow(string html, string title = null)
            : this(html, BuilderHelper.CreateBuilder())
        {
            if (!string.IsNullOrEmpty(title))
            {
                lblTitle.Text = title;
            }
        }

        private CompareWindow(string html, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject(nameof(CompareWindow)))
        {
            // Binds the [Gtk.Builder.Object] fields and handlers, so it must run before box or the
            // labels are used.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            webView = new WebView(false)
            {
                Expand = true,
                Visible = true
            };

            webView.LoadHtml(html);

            box.Add(webView);
        }

        /// <summary>
        /// Set this before the dialog is shown, because OnShown reads it to decide whether the
        /// navigation buttons appear at all.
        /// </summary>
        public ICompareHtmlHistory History { get; set; }

        private void OnShown(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// With no History, both buttons are hidden. Otherwise each button is enabled only while
        /// History reports an entry in its direction.
        /// </summary>
        private void SetControlStates()
        {
            butNext.Visible = History != null;
            butPrevious.Visible = History != null;
            butNext.Sensitive = History != null && History.HasNext;
            butPrevious.Sensitive = History != null && History.HasPrevious;
        }

        /// <summary>
        /// This is reachable only through a visible button, and the buttons are visible only when
        /// History is set.
        /// </summary>
        private void OnPrevious(object sender, EventArgs args)
        {
            webView.LoadHtml(History.GetPrevious());
            SetControlStates();
        }

        private void OnNext(object sender, EventArgs args)
        {
            webView.LoadHtml(History.GetNext());
            SetControlStates();
        }
    }
}
