/*
 * Edits the custom autofill HTML items of a web browser connection, showing each item as a
 * WebCustomHtmlItem widget in a flow box. The constructor adds one widget per stored item and
 * treats a null array as empty. The add handler appends a blank widget, and SaveInConnection
 * rebuilds the stored array from the widgets.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using static Gtk.Builder;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationCustomView : BaseConnectionSettingsView
    {
        [Object]
        private readonly FlowBox fbCustom;

        public Connection Connection { get; set; }

        public WebBrowserAuthenticationCustomView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, Daldevel.RemoteDesktopManager.ConnectionEditMode.OBSOLETE)
        {
            // One item per stored autofill field, in the stored order.
            foreach (var item in connection.Web.CustomAutoFillHtmlItems ?? new WebCustomAutoFillHtmlItem[0])
            {
                this.AddCustomItem(item);
            }
        }

        public bool Save()
        {
            return this.SaveInConnection(this.Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            List<WebCustomAutoFillHtmlItem> items = new List<WebCustomAutoFillHtmlItem>();

            // Children are read in flow box order, which becomes the stored order. Non-item
            // children are ignored, and items whose own Save returns false are left out.
            foreach (Widget child in fbCustom.Children)
            {
                if (child is WebCustomHtmlItem item)
                {
                    if (item.Save())
                    {
                        items.Add(item.CustomControlItem);
                    }
                }
            }

            // The whole array is replaced, so widgets no longer in the flow box are dropped from
            // the connection; the method always returns true.
            connectionToSave.Web.CustomAutoFillHtmlItems = items.ToArray();

            return true;
        }

        private void OnAddCustomElement(object sender, System.EventArgs args)
        {
            // A new blank item reaches the connection only on the next SaveInConnection.
            this.fbCustom.Add(new WebCustomHtmlItem());
        }

        private void AddCustomItem(WebCustomAutoFillHtmlItem item)
        {
            this.fbCustom.Add(new WebCustomHtmlItem(item, null));
        }
    }
}
