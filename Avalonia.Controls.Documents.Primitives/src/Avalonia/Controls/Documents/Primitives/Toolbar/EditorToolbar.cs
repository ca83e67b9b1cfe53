/*
 * Connects a toolbar to one text editor host and fits the toolbar's tools into its width. The host
 * comes from EditorHost, then Editor, then the nearest ITextEditorHost logical ancestor. Selection
 * and document events from that host recompute ActiveTargetAreas, which are pushed to every tool.
 * RegenerateVisibleContent snapshots the top-level tools into _groupCache and restores their
 * baseline visibility. When their measured width exceeds Bounds.Width, it hides collapsible tools
 * inside groups, working from the end, then tidies separators and hands the hidden tools to the
 * OverflowTool, guarded by saved state keys and a re-entrancy flag.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// The template must supply a Panel named PART_ItemsHost; OnApplyTemplate hands it to the items
/// model and applies ToolSpacing to it.
/// </summary>
[TemplatePart(PartItemsHost, typeof(Panel))]
public class EditorToolbar : TemplatedControl {
    // Public Static Properties
    public static readonly StyledProperty<RichTextEditor?> EditorProperty =
        AvaloniaProperty.Register<EditorToolbar, RichTextEditor?>(nameof(Editor));
    
    public static readonly StyledProperty<ITextEditorHost?> EditorHostProperty =
        AvaloniaProperty.Register<EditorToolbar, ITextEditorHost?>(nameof(EditorHost));
    
    /// <summary>
    /// If <c>true</c>, displays shortcut keys/gestures for applicable actions in the toolbar
    /// </summary>
    public static readonly StyledProperty<bool> ShowShortcutsProperty =
        AvaloniaProperty.Register<EditorToolbar, bool>(nameof(ShowShortcuts), true);

    /// <summary>
    /// This default is the same value UpdateActiveTargetAreas sets when there is no editor or no
    /// selection.
    /// </summary>
    public static readonly StyledProperty<ToolbarTargetAreas> ActiveTargetAreasProperty =
        AvaloniaProperty.Register<EditorToolbar, ToolbarTargetAreas>(nameof(ActiveTargetAreas), ToolbarTargetAreas.SelectionSelectedText | ToolbarTargetAreas.EditorAny);

    /// <summary>
    /// Defines the spacing between the items inside the toolbar
    /// </summary>
    public static readonly StyledProperty<double> ToolSpacingProperty =
        AvaloniaProperty.Register<EditorToolbar, double>(nameof(ToolSpacing));
    
    // Public Non-Static Properties
    public EditorToolbar() {
        // The model exists from construction, so Tools can be filled before any template is
        // applied; its ToolsChanged event pushes target areas to the tools again and re-fits them.
        this._toolsModel = new ToolbarItemsModel();
        this._toolsModel.ToolsChanged += this.OnToolsChanged;
    }

    public RichTextEditor? Editor {
        get => this.GetValue(EditorProperty);
        set => this.SetValue(EditorProperty, value);
    }
    
    /// <summary>
    /// Host for the editor. Takes priority over the Editor property if it's set; if neither is set, the <see cref="ITextEditorHost"/> instance in this object's logical tree is used.
    /// </summary>
    public ITextEditorHost? EditorHost {
        get => this.GetValue(EditorHostProperty);
        set => this.SetValue(EditorHostProperty, value);
    }

    /// <summary>
    /// The provided <see cref="EditorHost"/>, or the <see cref="Editor"/> if no host is set
    /// </summary>
    internal ITextEditorHost? EffectiveHost => this.EditorHost ?? this.Editor; 

    public bool ShowShortcuts {
        get => this.GetValue(ShowShortcutsProperty);
        set => this.SetValue(ShowShortcutsProperty, value);
    }
    
    public ToolbarTargetAreas ActiveTargetAreas {
        get => this.GetValue(ActiveTargetAreasProperty);
        set => this.SetValue(ActiveTargetAreasProperty, value);
    }

    /// <summary>
    /// The items to show in the toolbar
    /// </summary>
    [Content]
    public AvaloniaList<EditorTool> Tools => this._toolsModel.Tools;

    public double ToolSpacing {
        get => this.GetValue(ToolSpacingProperty);
        set => this.SetValue(ToolSpacingProperty, value);
    }
    
    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e) {
        base.OnAttachedToLogicalTree(e);
        
        // Only an unset host is replaced, and SetCurrentValue is used so that a binding or style
        // on Editor or EditorHost is not overwritten. A RichTextEditor goes to Editor and any
        // other host goes to EditorHost.
        if (this.EffectiveHost == null) {
            ITextEditorHost? editor = this.GetLogicalEditorHost();
            if (editor != null) {
                if (editor is RichTextEditor rte)
                    this.SetCurrentValue(EditorProperty, rte);
                else
                    this.SetCurrentValue(EditorHostProperty, editor);
            }
        }
        
        // The editor must be connected before UpdateActiveTargetAreas reads its selection. The
        // state is marked dirty before regeneration so the fit is recomputed, not skipped.
        this.OnActiveControlChanged();
        this.UpdateActiveTargetAreas();
        this.OnToolbarChanged();
        this.RegenerateVisibleContent();
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e) {
        // Unsubscribes from the editor's events so the detached toolbar no longer reacts to that
        // editor.
        this.OnDetachedDisconnectFromEditor();
        base.OnDetachedFromLogicalTree(e);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
        base.OnPropertyChanged(change);
        if (change.Property == EditorProperty || change.Property == EditorHostProperty) {
            // A new host reconnects the events and recomputes the areas. If the area value
            // actually changes, the nested ActiveTargetAreas change pushes it to the tools and
            // regenerates; each tool then reloads its editor host.
            this.OnActiveControlChanged();
            this.UpdateActiveTargetAreas();
            this.OnToolbarChanged();
            this.OnEditorShouldLoadContext();
        }
        else if (change.Property == ActiveTargetAreasProperty || change.Property == BoundsProperty) {
            if (change.Property == ActiveTargetAreasProperty)
                this.OnTargetProfileChanged();

            this.OnToolbarChanged();
            this.RegenerateVisibleContent();
        }
        else if (change.Property == ToolSpacingProperty) {
            // Any panel other than a StackPanel or WrapPanel, null included, matches no case in
            // ApplySpacing and is left unchanged.
            ApplySpacing(this._toolsModel.Panel, this.ToolSpacing);
            this.OnToolbarChanged();
            this.RegenerateVisibleContent();
        }
    }

    /// <summary>
    /// The key that is used to bind to the items host. That host should be one of <see cref="StackPanel"/> or <see cref="WrapPanel"/>
    /// </summary>
    public const string PartItemsHost = "PART_ItemsHost";

    /// <inheritdoc />
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e) {
        base.OnApplyTemplate(e);
        if (e.NameScope.Find<Panel>(PartItemsHost) is Panel panel) {
            this._toolsModel.AttachItemsHost(panel);
            ApplySpacing(panel, this.ToolSpacing);
        }
    }

    // Private Static Methods
    internal static void ApplySpacing(Panel panel, double spacing) {
        // Both WrapPanel spacings get the same value; GetVisibleContentWidthSum adds ToolSpacing
        // per gap, so its estimate assumes this spacing.
        switch (panel) {
            case StackPanel stackPanel: stackPanel.Spacing = spacing; break;
            case WrapPanel wrapPanel: {
                wrapPanel.ItemSpacing = spacing;
                wrapPanel.LineSpacing = spacing;
                break;
            }
        }
    }

    // Private Non-Static Methods
    private void OnTargetProfileChanged() {
        // Reaches the top-level tools and the direct children of top-level groups.
        for (int i = 0; i < this._toolsModel.Tools.Count; i++) {
            EditorTool tool = this._toolsModel.Tools[i];
            tool.SetCurrentValue(EditorTool.ActiveTargetAreasProperty, this.ActiveTargetAreas);
            if (tool is ToolbarGroup group) {
                foreach (EditorTool subTool in group.Tools) {
                    subTool.SetCurrentValue(EditorTool.ActiveTargetAreasProperty, this.ActiveTargetAreas);
                }
            }
        }
    }

    private void OnEditorShouldLoadContext() {
        for (int i = 0; i < this._toolsModel.Tools.Count; i++) {
            EditorTool tool = this._toolsModel.Tools[i];
            tool.RefreshEditorHost();
            if (tool is ToolbarGroup group) {
                foreach (EditorTool subTool in group.Tools) {
                    subTool.RefreshEditorHost();
                }
            }
        }
    }
    
    private ITextEditorHost? GetLogicalEditorHost() {
        // The walk starts at the logical parent, so the toolbar itself is never returned, and it
        // stops at the first ITextEditorHost found.
        ILogical? logical = this.GetLogicalParent();
        while (logical != null) {
            if (logical is ITextEditorHost host)
                return host;

            logical = logical.GetLogicalParent();
        }

        return null;
    }

    private void OnDetachedDisconnectFromEditor() {
        // Does nothing when no editor is connected, so repeated calls do no harm.
        if (this._editor == null)
            return;
        
        this._editor.SelectionChanged -= this.OnEditorSelectionOrDocChanged;
        this._editor.DocumentChanged -= this.OnEditorSelectionOrDocChanged;
        this._editor = null;
    }

    private void OnEditorSelectionOrDocChanged(object? sender, EventArgs args) {
        this.UpdateActiveTargetAreas();
        this.OnToolbarChanged();
        this.RegenerateVisibleContent();
    }

    private void OnToolsChanged(object? sender, EventArgs e) {
        this.OnTargetProfileChanged();
        this.OnToolbarChanged();
        this.RegenerateVisibleContent();
    }

    private void UpdateActiveTargetAreas() {
        // With no editor or no selection, this falls back to the same default value used at
        // registration.
        if (this._editor?.Selection == null) {
            this.SetCurrentValue(ActiveTargetAreasProperty, ToolbarTargetAreas.SelectionSelectedText | ToolbarTargetAreas.EditorAny);
            return;
        }

        // A non-empty selection for which TableTargets.GetSelectedTable returns a table narrows
        // the areas to SelectionSelectedText alone.
        if (!this._editor.Selection.IsEmpty && TableTargets.GetSelectedTable(this._editor) != null) {
            this.SetCurrentValue(ActiveTargetAreasProperty, ToolbarTargetAreas.SelectionSelectedText);
            return;
        }

        // Otherwise the table-derived areas are always combined with EditorText.
        ToolbarTargetAreas areas = TableTargets.GetTargetAreas(this._editor) | ToolbarTargetAreas.EditorText;
        this.SetCurrentValue(ActiveTargetAreasProperty, areas);
    }

    private ITextEditorHost? GetImplicitEditorHost() {
        // Returns the explicit host when one is set; otherwise it walks the logical ancestors just
        // as GetLogicalEditorHost does.
        if (this.EffectiveHost != null)
            return this.EffectiveHost;

        ILogical? logical = this.GetLogicalParent();
        while (logical != null) {
            if (logical is ITextEditorHost editor)
                return editor;

            logical = logical.GetLogicalParent();
        }

        return null;
    }
    
    private void OnActiveControlChanged() {
        // Disconnecting first keeps at most one editor subscribed, and it stops repeated calls
        // from adding the handlers twice.
        this.OnDetachedDisconnectFromEditor();
        
        this._editor = this.GetImplicitEditorHost();
        if (this._editor == null)
            return;
        
        this._editor.SelectionChanged += this.OnEditorSelectionOrDocChanged;
        this._editor.DocumentChanged += this.OnEditorSelectionOrDocChanged;
    }
    
    private readonly ToolbarItemsModel _toolsModel;

    /// <summary>
    /// Snapshot of the top-level tools in toolbar order; the separator logic relies on these
    /// indexes matching that order.
    /// </summary>
    private readonly List<Control> _groupCache = [];

    private ITextEditorHost? _editor;
    /// <summary>
    /// Set while RegenerateVisibleContent runs, so visibility and measure changes it causes cannot
    /// start a nested regeneration.
    /// </summary>
    private bool _isRegeneratingState;
    
    // visibility state active for current visible menu state
    private bool _needsRebuild = true;
    /// <summary>
    /// Keys written by SaveStateKeysForState; the initial -1 values cannot equal a saved width or
    /// tool count from a real layout.
    /// </summary>
    private double _lastWidthKey = -1d;
    private ToolbarTargetAreas _lastTargetKey;
    private int _lastToolCountKey = -1;

    // tools currently collapsed into overflow
    private readonly HashSet<EditorTool> _collapsedTools = [];

    // Resizes the visible content in the toolbar so that it does not overflow
    private void RegenerateVisibleContent() {
        if (this._isRegeneratingState)
            return;
        
        this._isRegeneratingState = true;
        
        try {
            this.GatherToolsIntoCacheFromItemsHost();
            OverflowTool? overflowTool = this.GetOverflowTool();
            // Without an OverflowTool there is nowhere to put hidden tools, so only the baseline
            // visibility and separators are restored.
            if (overflowTool == null) {
                // no overflow tool, so nothing should even be hiding
                this.PrepareInvisibleContentState();
                this._needsRebuild = false;
                return;
            }

            double width = this.Bounds.Width;
            if (!this.NeedsResetFromState(width))
                return;

            // Recompute our overflow visibility state from scratch
            this.InvalidateVisibleContentState();
            this.RefreshSeparatorVisibility();

            // A zero width means the toolbar has not been laid out yet, so nothing is collapsed
            // and the overflow is emptied.
            if (width <= 0) {
                overflowTool.Reset();
                this.SaveStateKeysForState(width);
                return;
            }

            double currentTotalWidth = this.GetVisibleContentWidthSum();
            // Everything fits, so the overflow is emptied. The keys are not saved on this path, so
            // _needsRebuild stays set and the next call recomputes.
            if (currentTotalWidth <= width) {
                overflowTool.Reset();
                return;
            }

            double adjustedWidth = Math.Max(0, width);

            this.CollapseExpandableOverflowItems(adjustedWidth);

            // since we got here, some things should be hidden
            
            this.RefreshSeparatorVisibility(); // refresh separators after collapsing
            // The overflow receives the whole cache along with the set of hidden tools.
            if (this._collapsedTools.Count > 0) { // add collapsed items to overflow
                overflowTool.SetTools(this._groupCache, this._collapsedTools);
            }
            else {
                overflowTool.Reset();
            }
            
            this.SaveStateKeysForState(width);
        }
        finally {
            this._isRegeneratingState = false;
        }
    }
    
    /// <summary>
    /// Only tools inside visible top-level groups can be hidden; standalone tools, separators and
    /// the overflow tool always stay. Groups whose CanCollapseOverride is false are skipped
    /// entirely.
    /// </summary>
    private void CollapseExpandableOverflowItems(double availableWidth) {
        this._collapsedTools.Clear();

        double usedWidth = this.GetVisibleContentWidthSum();
        if (usedWidth <= availableWidth)
            return;

        for (int i = this._groupCache.Count - 1; i >= 0; i--) {
            if (this._groupCache[i] is not ToolbarGroup group || !group.IsVisible || group.CanCollapseOverride.HasValue && !group.CanCollapseOverride.Value)
                continue;

            List<EditorTool> expandableTools = GetCollapsibleDescendants(group);
            // Example: the available width is 300 and the used width is 360. Hiding the last
            // collapsible tool (40 wide) leaves 320, and the next one (30 wide) leaves 290. At
            // that point the loop stops. If every group runs out first, the method returns still
            // over width.
            for (int j = expandableTools.Count - 1; j >= 0; j--) {
                EditorTool tool = expandableTools[j];
                double toolWidth = GetControlWidth(tool);

                tool.IsVisible = false;
                this._collapsedTools.Add(tool);
                usedWidth -= toolWidth;

                // Once a group has no visible content it is hidden too, and the total is summed
                // again from scratch, because the group's own width and one spacing gap also
                // disappear.
                if (!HasVisibleContent(group)) {
                    group.IsVisible = false;
                    this.RefreshSeparatorVisibility();
                    usedWidth = this.GetVisibleContentWidthSum();
                }

                if (usedWidth <= availableWidth)
                    return;
            }
        }
    }

    private static List<EditorTool> GetCollapsibleDescendants(ToolbarGroup group) {
        List<EditorTool> tools = [];
        CollectCollapsibleDescendants(group, tools);
        return tools;
    }

    /// <summary>
    /// Depth-first, in toolbar order. Hidden tools and tools not shown for the target area are
    /// skipped, nested groups with CanCollapseOverride false are skipped, and leaves are kept only
    /// when CanCollapse allows.
    /// </summary>
    private static void CollectCollapsibleDescendants(ToolbarGroup group, List<EditorTool> tools) {
        foreach (EditorTool tool in group.Tools) {
            if (!tool.IsVisible || !tool.IsVisibleForTargetArea)
                continue;

            if (tool is ToolbarGroup innerGroup) {
                if (innerGroup.CanCollapseOverride.HasValue && !innerGroup.CanCollapseOverride.Value)
                    continue;

                CollectCollapsibleDescendants(innerGroup, tools);
            }
            else if (CanCollapse(tool)) {
                tools.Add(tool);
            }
        }
    }

    private static bool CanCollapse(EditorTool tool) {
        // A tool can collapse only when it has an OverflowMenuItem; a true override still requires
        // one, and a false override always forbids collapsing.
        return tool.CanCollapseOverride switch {
            true => tool.OverflowMenuItem != null,
            false => false,
            _ => tool.OverflowMenuItem != null
        };
    }

    private static bool HasVisibleContent(ToolbarGroup group) {
        // A nested group counts only when it is visible and itself has visible content; a leaf
        // counts when IsVisible is true.
        foreach (EditorTool tool in group.Tools) {
            if (tool is ToolbarGroup childGroup) {
                if (childGroup.IsVisible && HasVisibleContent(childGroup))
                    return true;
            }
            else if (tool.IsVisible) {
                return true;
            }
        }

        return false;
    }
    
    private void GatherToolsIntoCacheFromItemsHost() {
        // Only top-level tools are cached; nested tools are reached through their groups.
        this._groupCache.Clear();
        for (int i = 0; i < this._toolsModel.Tools.Count; i++) {
            this._groupCache.Add(this._toolsModel.Tools[i]);
        }
    }

    private OverflowTool? GetOverflowTool() {
        // Only the first OverflowTool in the list is used.
        for (int i = 0; i < this._groupCache.Count; i++) {
            if (this._groupCache[i] is OverflowTool tool)
                return tool;
        }

        return null;
    }

    // Restores the baseline visibility of all content when there is nothing to collapse into an overflow
    private void PrepareInvisibleContentState() {
        this.GatherToolsIntoCacheFromItemsHost();
        this.InvalidateVisibleContentState();
        this.RefreshSeparatorVisibility();
        this.SaveStateKeysForState(this.Bounds.Width);
    }

    // Restores visibility of all content and then hides any content that should be hidden
    private void InvalidateVisibleContentState() {
        // restore collapsed items
        foreach (EditorTool item in this._collapsedTools) {
            // ClearValue removes the local false set during collapsing, so any styled or bound
            // visibility takes effect again.
            item.ClearValue(IsVisibleProperty);
        }

        this._collapsedTools.Clear();

        // restore visibility state
        for (int i = 0; i < this._groupCache.Count; i++) {
            Control item = this._groupCache[i];
            // Each top-level entry is made visible unless it is an EditorTool not shown for the
            // current target areas; controls that are not EditorTools are always made visible.
            item.IsVisible = GetBaselineVisibility(item);
        }
    }

    private static bool GetBaselineVisibility(Control control) {
        return control is not EditorTool tool || tool.IsVisibleForTargetArea;
    }

    /// <summary>
    /// The first pass shows a separator only when visible content exists somewhere before it and
    /// after it. The second pass keeps the first separator of a run. Example: in [A, S1, S2, B]
    /// both separators pass the first pass, then S2 is hidden because it lies between S1 and B.
    /// </summary>
    private void RefreshSeparatorVisibility() {
        for (int i = 0; i < this._groupCache.Count; i++) {
            if (this._groupCache[i] is not SeparatorTool separator)
                continue;

            if (!separator.IsVisibleForTargetArea) {
                separator.IsVisible = false;
                continue;
            }

            bool hasContentBeforeSeparator = this.FindAdjacentVisibleContentIndex(i, -1) >= 0;
            bool hasContentAfterSeparator = this.FindAdjacentVisibleContentIndex(i, 1) >= 0;
            separator.IsVisible = hasContentBeforeSeparator && hasContentAfterSeparator;
        }

        // collapse duplicate visible separators
        for (int i = 0; i < this._groupCache.Count; i++) {
            if (this._groupCache[i] is not SeparatorTool separator || !separator.IsVisible)
                continue;

            int nextVisibleContentIndex = this.FindAdjacentVisibleContentIndex(i, 1);
            if (nextVisibleContentIndex < 0) {
                separator.IsVisible = false;
                continue;
            }

            for (int j = i + 1; j < nextVisibleContentIndex; j++) {
                if (this._groupCache[j] is SeparatorTool skippedSeparator && skippedSeparator.IsVisible)
                    skippedSeparator.IsVisible = false;
            }
        }
    }

    private int FindAdjacentVisibleContentIndex(int startIndex, int step) {
        // Walks from the entry next to startIndex in direction step (+1 or -1) to the end of the
        // list, and returns -1 when no visible content is found.
        for (int i = startIndex + step; i >= 0 && i < this._groupCache.Count; i += step) {
            if (IsVisibleContent(this._groupCache[i]))
                return i;
        }

        return -1;
    }

    private static bool IsVisibleContent(Control control) {
        if (!control.IsVisible)
            return false;

        if (control is SeparatorTool)
            return false;

        // Separators never count as content, and an OverflowTool counts only when it is enabled,
        // so a disabled overflow does not keep a separator beside it visible.
        return control is not OverflowTool overflowTool || overflowTool.IsEnabled;
    }

    private double GetVisibleContentWidthSum() {
        double width = 0;
        int visibleCount = 0;

        // Every visible top-level entry is summed, separators and the overflow included, and
        // ToolSpacing is added once per gap. Example: visible widths 50, 80 and 30 with spacing 4
        // give 160 + 2 × 4 = 168.
        for (int i = 0; i < this._groupCache.Count; i++) {
            if (!this._groupCache[i].IsVisible)
                continue;

            width += GetControlWidth(this._groupCache[i]);
            visibleCount++;
        }

        if (visibleCount > 1)
            width += (visibleCount - 1) * this.ToolSpacing;

        return width;
    }

    private static double GetControlWidth(Control control) {
        // Measuring with infinite space yields the natural width; when that width is zero, the
        // current Bounds width is used instead.
        control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        double width = control.DesiredSize.Width;
        return width > 0 ? width : control.Bounds.Width;
    }

    private bool NeedsResetFromState(double widthKey) {
        // A rebuild is needed when the dirty flag is set, when the width moves by more than 0.5
        // (300 to 300.4 does not count), or when the target areas or the tool count changed.
        if (this._needsRebuild)
            return true;

        if (Math.Abs(this._lastWidthKey - widthKey) > 0.5)
            return true;

        if (this._lastTargetKey != this.ActiveTargetAreas)
            return true;

        return this._lastToolCountKey != this._groupCache.Count;
    }

    private void SaveStateKeysForState(double widthKey) {
        this._lastWidthKey = widthKey;
        this._lastTargetKey = this.ActiveTargetAreas;
        this._lastToolCountKey = this._groupCache.Count;
        // Saving the keys also clears the dirty flag.
        this._needsRebuild = false;
    }

    private void OnToolbarChanged() => this._needsRebuild = true;
}
