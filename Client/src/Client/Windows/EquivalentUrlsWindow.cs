/*
 * Edits a list of equivalent URLs in a modal dialog, with one EquivalentUrlSettingsItem per entry
 * in a flow box. Rows come from the passed array, Add appends an empty row, and EquivalentUrlItems
 * collects the rows back. In view mode the list, OK and Add are disabled, so the items can be
 * viewed but not changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Objects;
using Client.Views.Controls;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Object = Gtk.Builder.ObjectAttribute;


namespace Client.Windows
{
    public class EquivalentUrlsWindow : BaseModalDialog
    {
        [Object] private readonly FlowBox fbUrls = null;
        [Object] private readonly Button butOk = null;
        [Object] private readonly Button butAdd = null;

        public EquivalentUrlsWindow(EquivalentUrlItem[] urlItems, bool isViewMode = false) : this(urlItems, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private EquivalentUrlsWindow(EquivalentUrlItem[] urlItems, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("EquivalentUrlsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            urlItems.ForEach(item => fbUrls.Add(new EquivalentUrlSettingsItem(item)));
            fbUrls.Sensitive = butOk.Sensitive = butAdd.Sensitive = !isViewMode;
        }

        public EquivalentUrlItem[] EquivalentUrlItems
        {
            get
            {
                var list = new List<EquivalentUrlItem>();

                foreach (var control in fbUrls.Children)
                {
                    if (control is EquivalentUrlSettingsItem equivalentConnectionSettingsItem)
                    {
                        // Each read calls Save on every row, keeps only the rows whose Save
                        // returns true, and builds a new array. For example, three rows where one
                        // fails to save give a two-element array.
                        if (equivalentConnectionSettingsItem.Save())
                        {
                            list.Add(equivalentConnectionSettingsItem.EquivalentUrlItem);
                        }
                    }
                }
                return list.ToArray();
            }
        }

        private void OnAdd(object sender, EventArgs args)
        {
            fbUrls.Add(new EquivalentUrlSettingsItem());
        }
    }
}
