/*
 * Edits name=value advanced settings for a fixed list of setting names in a two-column list.
 * Setting AdvancedSettings parses newline-separated text and appends one row per available
 * setting, holding its value or "". OnValueEdited writes edited text into the value column, and
 * reading AdvancedSettings rebuilds the text from rows with non-blank values. AvailableSettings is
 * set in the constructor, so it is ready before AdvancedSettings is assigned; the setter appends
 * rows without clearing, so assigning twice duplicates them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Client.Helpers;
using Client.Messages;
using Client.Models;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows
{
    public class DatabaseAdvancedSettingsWindow: BaseModalDialog
    {
        #pragma warning disable CS0649
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butOk;
        /// <summary>
        /// Column 0 holds the setting name and column 1 its value; only top-level rows are used.
        /// </summary>
        [Builder.Object] private TreeStore dataSourceStore;
        #pragma warning restore CS0649
        
        public DatabaseAdvancedSettingsWindow(string[] availableSettings) :
            this(availableSettings,  BuilderHelper.CreateBuilder())
        {
        }
        
        private DatabaseAdvancedSettingsWindow(string[] availableSettings, Builder builder):
            base(builder.GetRawOwnedObject("DatabaseAdvancedSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            AvailableSettings = availableSettings;
        }

        public string[] AvailableSettings { get; }
        
        public string AdvancedSettings
        {
            get
            {
                var sb = new StringBuilder();
                // An empty list gives "".
                if (!dataSourceStore.GetIterFirst(out TreeIter iter))
                    return string.Empty;

                do
                {
                    var value = (string) dataSourceStore.GetValue(iter, 1);
                    // Blank values are dropped, so clearing a value removes that setting from the
                    // result. For example, rows ("Timeout","30") and ("Mode","") give "Timeout=30"
                    // followed by a line break.
                    if (!string.IsNullOrWhiteSpace(value))
                        sb.AppendLine($"{(string) dataSourceStore.GetValue(iter, 0)}={value}");
                } while (dataSourceStore.IterNext(ref iter));

                return sb.ToString();
            }
            set => BuildTreeView(value);
        }
        
        private void OnCancel(object sender, EventArgs args)
        {
            Respond(Gtk.ResponseType.Cancel);
            Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The caller reads AdvancedSettings after this Ok answer to get the edited text.
            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

        private void OnValueEdited(object sender, EditedArgs args)
        {
            // The edited row's path arrives as a string and is turned back into an iterator before
            // column 1 is updated.
            dataSourceStore.GetIterFromString(out var iter, args.Path);
            dataSourceStore.SetValue(iter, 1, args.NewText);
        }
        
        private void BuildTreeView(string value)
        {
            var dictValue = new Dictionary<string, string>();
            // Blank lines are skipped because empty entries are removed.
            foreach (string item in value.Split(new [] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splitting at the first '=' only keeps any '=' inside the value intact. A
                // line with no value, or a repeated key, makes the Add call below throw.
                string[] valuePair = item.Split(new [] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                dictValue.Add(valuePair[0], valuePair[1]);
            }

            // Rows follow the order of AvailableSettings, and names in the text that are not in
            // that list are dropped.
            foreach (string advancedSetting in AvailableSettings)
            {
                // A setting absent from the text gets an empty value, so it stays out of the
                // result unless the user fills it in.
                string pair = dictValue.ContainsKey(advancedSetting) ? dictValue[advancedSetting] : string.Empty;
                dataSourceStore.AppendValues(advancedSetting, pair);
            }
        }
    }
}
