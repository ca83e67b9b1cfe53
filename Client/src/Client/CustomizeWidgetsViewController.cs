/*
 * Builds an editable list of dashboard widgets for a customize dialog, where each widget has a
 * visibility setting. On wake from the nib it fills the header, sets up Show All and Hide All
 * buttons, and loads the widgets. Loading first refreshes the current layout and takes its
 * supported entries in layout order, then appends supported default widgets the layout lacks. Each
 * widget is wrapped in a key-value-coded row model and the array becomes the content of the bound
 * array controller. Row edits and the two buttons write into the same widget objects that
 * CustomizedWidgets returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Shared.Dashboard;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Client
{
	[Register("CustomizeWidgetsViewController")]
    public partial class CustomizeWidgetsViewController : BaseViewController
    {
        #region Inner Types
        
        /// <summary>
        /// Row model read by bindings through the exported keys; it holds no copy of the
        /// visibility, so setting Visible changes the wrapped widget directly.
        /// </summary>
        private class WidgetTableModel(DashboardWidgetBasicInformation widget) : NSObject
        {
	        /// <summary>
	        /// Popup options for this row, built on first access and reused so that identity
	        /// comparisons by the popup keep matching.
	        /// </summary>
	        private NSArray visibilityOption;

			[Export("title")]
	        public string Title => widget.Title;

	        [Export("type")]
	        public string Type => widget.DashboardWidgetType.ToString();

	        [Export("visible")]
	        public Scaffolds.EnumValueModel Visible
	        {
		        get
		        {
			        // Return the cached option instance so the popup matches it by identity.
			        var options = AvailableVisibility;
			        // Scans the cached options for the one whose value equals the widget's
			        // visibility; a widget left at Unknown finds no match because Unknown is
			        // excluded from the options, so the getter returns null.
			        for (nuint i = 0; i < options.Count; i++)
			        {
				        var option = options.GetItem<Scaffolds.EnumValueModel>(i);
				        if (option != null && (DashboardWidgetVisibility)option.Value == widget.Visibility)
				        {
					        return option;
				        }
			        }
			        return null;
		        }
		        set
		        {
			        // The will/did change pair brackets the write so key-value observers of
			        // "visible" are told about the new value.
			        WillChangeValue("visible");
			        // A null selection or a number that is not a defined enum member falls back to
			        // Unknown rather than storing an invalid value.
			        if (value == null || !Enum.IsDefined(typeof(DashboardWidgetVisibility), value.Value))
			        {
				        widget.Visibility = DashboardWidgetVisibility.Unknown;
			        }
			        else
			        {
				        widget.Visibility = (DashboardWidgetVisibility)value.Value;
			        }
			        DidChangeValue("visible");
		        }
	        }
	        
	        /// <summary>
	        /// Private in C#, but exported so the binding can still reach it by key.
	        /// </summary>
	        [Export("availableVisibility")]
	        private NSArray AvailableVisibility
	        {
		        get
		        {
			        if (this.visibilityOption == null) 
			        {
				        // Unknown is passed as hidden so it is never offered as a choice in the
				        // popup.
				        var hiddenVisibilities = new[]
				        {
					        DashboardWidgetVisibility.Unknown
				        };
				        this.visibilityOption = UIHelper.GetEnumValues<DashboardWidgetVisibility>(hiddenVisibilities, null);
			        }
			        return this.visibilityOption;
		        }
	        }
	        
	        public DashboardWidgetBasicInformation Widget => widget;
        }
        
        #endregion
        
        /// <summary>
        /// Buttons are created in code rather than in the nib and are handed to the hosting dialog
        /// through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton butHideAll = new();
        private readonly NSButton butShowAll = new();
        
        /// <summary>
        /// Working list: layout entries first, then missing defaults, in that order; it is only
        /// appended to while loading.
        /// </summary>
        private readonly List<DashboardWidgetBasicInformation> widgets = new();
        
        /// <summary>
        /// Row models currently bound to acWidgets, rebuilt each time the content is replaced.
        /// </summary>
        private WidgetTableModel[] widgetModels;
        
        public CustomizeWidgetsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
	        
        }

        [Export("initWithCoder:")]
        public CustomizeWidgetsViewController(Foundation.NSCoder coder) : base(coder)
        {
	        
        }
        
        public CustomizeWidgetsViewController(ConnectionEngine engine) : base(engine, nameof(CustomizeWidgetsView), NSBundle.MainBundle)
        {
        }
        
        public override IEnumerable<NSControl> AdditionalDialogControls => new [] { butShowAll, butHideAll };
        
        /// <summary>
        /// The array is new, but its elements are the same widget objects the rows edit, so it
        /// reflects all user changes.
        /// </summary>
        public DashboardWidgetBasicInformation[] CustomizedWidgets => widgets.ToArray();
        
        public new CustomizeWidgetsView View
        {
	        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "MemberHidesStaticFromOuterClass")]
	        get { return (CustomizeWidgetsView)base.View; }
        }
        
        #region Outlets

        [Outlet]
        private NSArrayController acWidgets { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        private void ReleaseDesignerOutlets()
        {
	        if (acWidgets != null)
	        {
		        acWidgets.Dispose();
		        acWidgets = null;
	        }

	        if (hvHeader != null)
	        {
		        hvHeader.Dispose();
		        hvHeader = null;
	        }
        }

        #endregion
        
        #region Override
        
        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();
	        
	        hvHeader.Title = UIResources.gbCustomizeWidgets;
	        hvHeader.Image = ImageResources.DashboardDashboardLarge;
	        
	        this.butHideAll.Title = UIResources.butHideAll;
	        this.butHideAll.BezelStyle = NSBezelStyle.Rounded;
	        this.butHideAll.Bordered = true;
	        this.butHideAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
	        this.butHideAll.SetButtonType(NSButtonType.MomentaryPushIn);
	        this.EventSubscriptionHandler.RegisterEventHandler(this.HideAll, handler => this.butHideAll.Activated += handler, handler => this.butHideAll.Activated -= handler);

	        this.butShowAll.Title = UIResources.lblShowAll;
	        this.butShowAll.BezelStyle = NSBezelStyle.Rounded;
	        this.butShowAll.Bordered = true;
	        this.butShowAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
	        this.butShowAll.SetButtonType(NSButtonType.MomentaryPushIn);
	        this.EventSubscriptionHandler.RegisterEventHandler(this.ShowAll, handler => this.butShowAll.Activated += handler, handler => this.butShowAll.Activated -= handler);

	        // Runs after base.AwakeFromNib, once the acWidgets outlet is connected, because
	        // loading assigns its Content.
	        this.LoadWidgets();
        }
        
        #endregion
        
        #region Private methods

        /// <summary>
        /// Appends each default widget whose ID parses as a Guid, is not already in the list, and
        /// is supported.
        /// </summary>
        private void AddDefaultWidgetsNotInConfiguration()
        {
	        var ids = DashboardWidgetManager.GetAllDefaultWidgetIDs();

	        foreach (var id in ids)
	        {
		        if (!Guid.TryParse(id, out var defaultWidgetGuid))
		        {
			        continue;
		        }
		        
		        // Duplicates are detected by comparing parsed Guids, so a default already taken
		        // from the layout is not added twice.
		        if (widgets.Count(w => w.ID == defaultWidgetGuid) != 0)
		        {
			        continue;
		        }

		        var info = DashboardWidgetManager.GetDefaultWidgetBasicInformation(this.Engine, id);
		        if (!info.IsSupported)
		        {
			        continue;
		        }
		        
		        // Only a default of Visible stays visible; any other default, Unknown included,
		        // becomes Never, so these extra widgets never start at Unknown.
		        info.Visibility = DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(info.ID.ToString()) == DashboardWidgetVisibility.Visible ? DashboardWidgetVisibility.Visible : DashboardWidgetVisibility.Never;
		        
		        widgets.Add(info);
	        }
        }
        
        private void HideAll(object sender, EventArgs e)
        {
	        this.SetAllVisibility(false);
        }

        private void LoadWidgets()
        {
	        // The layout is refreshed before it is read, so the dialog starts from the engine's
	        // current configuration.
	        DashboardWidgetManager.RefreshCurrentWidgetLayout(this.Engine);
	        
	        var widgetLayout = DashboardWidgetManager.CurrentDashboardWidgetLayout;

	        // With no layout or no configurations, the list is built from default widgets only.
	        if (widgetLayout?.DashboardWidgetConfigurations != null)
	        {
		        foreach (var widgetConfiguration in widgetLayout.DashboardWidgetConfigurations)
		        {
			        var id = widgetConfiguration.ID.ToString();
			        var info = DashboardWidgetManager.GetDefaultWidgetBasicInformation(this.Engine, id);

			        // Entries with no information or that are unsupported are dropped, and an
			        // unsupported entry's visibility is not carried over.
			        if (info == null || !info.IsSupported)
			        {
				        continue;
			        }

			        var visibility = widgetConfiguration.Visibility;

			        // A stored Unknown is replaced by that widget's default visibility; for
			        // example, an entry saved as Unknown whose default is Visible is shown as
			        // Visible.
			        if (visibility is DashboardWidgetVisibility.Unknown)
			        {
				        visibility = DashboardWidgetManager.GetDefaultWidgetDefaultVisibility(id);
			        }
			        
			        info.Visibility = visibility;

			        widgets.Add(info);
		        }
	        }

	        this.AddDefaultWidgetsNotInConfiguration();
	        
	        // One row model for each widget, in list order.
	        this.widgetModels = widgets.Select(widget => new WidgetTableModel(widget)).ToArray();

			acWidgets.Content = NSArray.FromNSObjects(this.widgetModels);
        }
        
        private void ShowAll(object sender, EventArgs e)
        {
	        this.SetAllVisibility(true);
        }

        /// <summary>
        /// Shows (Visible) or hides (Never) every widget of the list, then rebinds the rows so the
        /// table shows the new values.
        /// </summary>
        private void SetAllVisibility(bool visible)
        {
	        // Hiding uses Never rather than Unknown, so every row still matches a popup option.
	        foreach (var widget in widgets)
	        {
		        widget.Visibility = visible ? DashboardWidgetVisibility.Visible : DashboardWidgetVisibility.Never;
	        }

	        // Visibility was written to the widgets directly, bypassing the Visible setter's
	        // change notifications, so fresh row models and new content are needed for the table
	        // to refresh.
	        this.widgetModels = widgets.Select(widget => new WidgetTableModel(widget)).ToArray();
	        acWidgets.Content = NSArray.FromNSObjects(this.widgetModels);
        }
        
        #endregion
    }
}
