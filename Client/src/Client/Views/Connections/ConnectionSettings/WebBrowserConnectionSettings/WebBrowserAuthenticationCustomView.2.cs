/*
 * Keeps a web connection's custom auto-fill HTML items as WebCustomHtmlItem widgets in a FlowBox.
 * SaveInConnection rebuilds the connection's array from these widgets, keeping only those whose
 * own Save returns true, and replaces any earlier array.
 */
using System;
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationCustomView : BaseConnectionSettingsView
    {
        public Connection Connection { get; set; }

        [Builder.Object] private readonly FlowBox fbCustom;

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            var list = new List<WebCustomAutoFillHtmlItem>();
            foreach (Widget widget in fbCustom.Children)
            {
                if (widget is WebCustomHtmlItem item && item.Save())
                {
                    list.Add(item.CustomControlItem);
                }
            }

            connectionToSave.Web.CustomAutoFillHtmlItems = list.ToArray();
            return true;
        }

        /// <summary>
        /// Adds an empty item for the user to fill in.
        /// </summary>
        private void OnAddCustomElement(object sender, EventArgs args)
        {
            fbCustom.Add(new WebCustomHtmlItem());
        }

        /// <summary>
        /// Adds a widget built from an existing auto-fill item.
        /// </summary>
        private void bum(WebCustomAutoFillHtmlItem item)
        {
            fbCustom.Add(new WebCustomHtmlItem(item));
        }
    }
}
