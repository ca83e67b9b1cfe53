/*
 * Lets the user choose a visibility for each dashboard widget from a combo cell in a list.
 * RefreshData rebuilds storeWidgets from the current widget layout and then appends supported
 * default widgets that the layout lacks. Each row holds the title, the type text, the localized
 * visibility text and the widget information object itself. OnVisibilityChanged writes the chosen
 * value onto that object and refreshes the row's text. CustomizedWidgets reads the objects back
 * out in row order. A left click on a row opens the visibility editor directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using RemoteDesktopManager.Business.Shared.Dashboard;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public class CustomizeWidgetsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes into storeWidgets; AppendValues below fills columns in the order title,
        /// type, visibility text, widget object.
        /// </summary>
        private const int MODEL_COLUMN_VISIBILITY = 2;
        private const int MODEL_COLUMN_VALUE = 3;
        
        #pragma warning disable CS0649
        [Builder.Object] private readonly ListStore storeWidgets;
        [Builder.Object] private readonly TreeView tvWidgets;
        [Builder.Object] private readonly ListStore storeVisibility;
        [Builder.Object] private readonly TreeViewColumn colVisibility;
        [Builder.Object] private readonly CellRendererCombo ccbVisibility;
        #pragma warning restore CS0649
        
        public CustomizeWidgetsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private CustomizeWidgetsWindow(Builder builder) : base(builder.GetRawOwnedObject("CustomizeWidgetsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // Filled before RefreshData so the visibility combo has choices when rows appear;
            // column 1 of this store holds the enum value read back in OnVisibilityChanged.
            storeVisibility.PopulateLocalized<DashboardWidgetVisibility>(new[] { DashboardWidgetVisibility.None });
            RefreshData();
            
            tvWidgets.ButtonPressEvent += (o, args) =>
            {
                // Only a left click that lands on a row starts editing the visibility cell of that
                // row; other clicks fall through to the default handling.
                if (args.Event.Button == 1 && tvWidgets.GetPathAtPos((int) args.Event.X, (int) args.Event.Y, out var path))
                {
                    tvWidgets.SetCursorOnCell(path, colVisibility, ccbVisibility, true);
                    args.RetVal = true; //prevent default row selection code
                }
            };
        }

        /// <summary>
        /// Rebuilt on every read by walking the store; rows whose last column is not a widget
        /// information object are skipped.
        /// </summary>
        public DashboardWidgetBasicInformation[] CustomizedWidgets
        {
            get
            {
                var widgets = new List<DashboardWidgetBasicInformation>();
                storeWidgets.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, MODEL_COLUMN_VALUE) is DashboardWidgetBasicInformation widgetBasicInformation)
                    {
                        widgets.Add(widgetBasicInformation);
                    }

                    // Returning false tells the walk to continue, so every row is visited.
                    return false;
                });
                return widgets.ToArray();
            }
        }
        
        private void AddDefaultWidgetsNotInConfiguration()
        {
            foreach (string widgetID in DashboardWidgetManager.GetAllDefaultWidgetIDs())
            {
                // Default IDs that do not parse as GUIDs are skipped.
                if (!Guid.TryParse(widgetID, out var defaultWidgetGuid))
                    continue;

                // CustomizedWidgets is re-read from the store for every ID, so a widget appended
                // earlier in this loop also counts and a repeated default ID is added only once.
                bool widgetExistsAlready = CustomizedWidgets.Count(w => w.ID == defaultWidgetGuid) > 0;
                if (!widgetExistsAlready)
                {
                    var basicInfo = DashboardWidgetManager.GetDefaultWidgetBasicInformation(widgetID, Engine);
                    if (basicInfo.IsSupported)
                    {
                        // Widgets missing from the layout start with their default visibility.
                        basicInfo.Visibility = DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(basicInfo.ID.ToString());
                        storeWidgets.AppendValues(basicInfo.Title, basicInfo.DashboardWidgetTypeString,
                            LocalizationManager.GetEnumText(basicInfo.Visibility), basicInfo);
                    }
                }
            }
        }
        
        private void RefreshData()
        {
            // Clearing first stops a second refresh from duplicating rows.
            storeWidgets.Clear();
            // Brings the layout up to date before CurrentDashboardWidgetLayout is read on the next
            // line.
            DashboardWidgetManager.RefreshCurrentWidgetLayout();

            var layout = DashboardWidgetManager.CurrentDashboardWidgetLayout;
            // With no layout or no configurations, the list holds only the default widgets added
            // at the end.
            if (layout?.DashboardWidgetConfigurations is not null)
            {
                foreach (DashboardWidgetConfiguration widgetConfiguration in layout.DashboardWidgetConfigurations)
                {
                    string widgetId = widgetConfiguration.ID.ToString();
                    var basicInfo = DashboardWidgetManager.GetDefaultWidgetBasicInformation(widgetId, Engine);
                    // Unknown or unsupported widgets from the layout are left out of the list.
                    if (basicInfo is not null && basicInfo.IsSupported)
                    {
                        var visibility = widgetConfiguration.Visibility;
                        // A stored None falls back to that widget's default visibility, so every
                        // row shows a concrete choice.
                        if (visibility == DashboardWidgetVisibility.None)
                            visibility = DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(widgetId);
                        basicInfo.Visibility = visibility;

                        storeWidgets.AppendValues(basicInfo.Title, basicInfo.DashboardWidgetTypeString,
                            LocalizationManager.GetEnumText(basicInfo.Visibility), basicInfo);
                    }
                }
            }

            // Runs after the configured widgets so they keep their stored visibility and are not
            // added a second time as defaults.
            AddDefaultWidgetsNotInConfiguration();
        }

        /// <summary>
        /// Handles a change in the visibility combo cell and applies it to the row currently
        /// selected in the widget list.
        /// </summary>
        private void OnVisibilityChanged(object sender, ChangedArgs args)
        {
            //second arg is the newly selected iter in the visibility combobox store
            if (args.Args[1] is not TreeIter selectedVisibilityIter)
                return;

            //current iter in the widget list
            if (!tvWidgets.Selection.GetSelected(out var iter))
                return;

            //widget list iter value is the widget itself
            if (storeWidgets.GetValue(iter, MODEL_COLUMN_VALUE) is not DashboardWidgetBasicInformation widget)
                return;

            // Column 1 of the visibility store holds the enum value behind each localized label.
            var visibility = (DashboardWidgetVisibility) storeVisibility.GetValue(selectedVisibilityIter, 1);

            // Updates the object stored in the row, so CustomizedWidgets returns the new
            // visibility without the object being stored again.
            widget.Visibility = visibility;
            
            storeWidgets.SetValue(iter, MODEL_COLUMN_VISIBILITY, LocalizationManager.GetEnumText(visibility));
        }
    }
}
