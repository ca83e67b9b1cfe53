using System;
using System.Collections.Generic;
using System.Text;

using CoreGraphics;

using Client;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The database data sources' advanced settings sheet: one row per available setting, its
    /// value edited as text. AdvancedSettings holds the "name=value" lines the data source keeps
    /// (the same form as the GTK DatabaseAdvancedSettingsWindow); empty values are left out.
    /// </summary>
    public class DataSourcesAdvancedSettingsController : BaseViewController
    {
        private readonly Dictionary<string, UITextFieldCell> valueCells = new Dictionary<string, UITextFieldCell>();

        private string advancedSettings = string.Empty;

        public DataSourcesAdvancedSettingsController(string[] availableSettings)
        {
            AvailableSettings = availableSettings ?? Array.Empty<string>();
        }

        public string[] AvailableSettings { get; }

        public string AdvancedSettings
        {
            get
            {
                if (valueCells.Count == 0)
                {
                    return advancedSettings;
                }

                var sb = new StringBuilder();
                foreach (var setting in AvailableSettings)
                {
                    var value = valueCells[setting].NativeTextField.StringValue;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        sb.AppendLine($"{setting}={value}");
                    }
                }

                return sb.ToString();
            }
            set => advancedSettings = value ?? string.Empty;
        }

        public override void LoadView()
        {
            var values = new Dictionary<string, string>();
            foreach (var item in advancedSettings.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = item.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length == 2)
                {
                    values[pair[0]] = pair[1];
                }
            }

            var grid = new Daldevel.UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox();
            foreach (var setting in AvailableSettings)
            {
                var cell = new UITextFieldCell(values.TryGetValue(setting, out var value) ? value : string.Empty, 300);
                valueCells[setting] = cell;
                box.CreateStandardRow(new UILabelCell(setting, 200), cell);
            }

            View = new BaseView(new CGRect(0, 0, 540, 400));
            grid.EmbedUnder(View);
        }
    }
}
