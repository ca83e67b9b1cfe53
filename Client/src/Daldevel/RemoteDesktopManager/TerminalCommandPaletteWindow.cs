/*
 * Implements a floating search panel that finds connections set up for the terminal command
 * palette and runs the macro tool of the one chosen. Typing in the bound search field restarts a
 * 350 ms timer. When the timer fires, ConnectionManager.Connections is filtered and sorted on the
 * timer's thread and the results go into an array controller. That controller feeds a table on the
 * left and, through a selection observer, a detail grid on the right. Keyboard commands from the
 * field move the table selection, and Return hides the panel, switches view mode or repository if
 * needed, then launches the connection. One shared instance is reused, and the result items read
 * its cached repository names when they build their path text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The panel is its own table delegate and an IEngine; the engine it exposes is reloaded from
/// EngineCurrencyManager each time the panel becomes key.
/// </summary>
public class TerminalCommandPaletteWindow : NSPanel, INSTableViewDelegate, IEngine
{
    /// <summary>
    /// Upper bound in points for the result area height; UpdateListViewHeight clamps to it, so
    /// eight 44-point rows (352) already exceed it and the list scrolls.
    /// </summary>
    private const int RESULT_LIST_VIEW_HEIGHT = (344+1);
    /// <summary>
    /// Points added to the centred Y origin in Center, which lifts the panel above the middle of
    /// the screen.
    /// </summary>
    private const float WINDOW_LOCATION_OFFSET = 100f;

    /// <summary>
    /// Backing field for the single instance, created lazily by SharedTerminalCommandPaletteWindow.
    /// </summary>
    private static TerminalCommandPaletteWindow sharedTerminalCommandPaletteWindow;

    /// <summary>
    /// Holds the key-value observation of itemsArray's selection that CreateEntryInfoView starts.
    /// </summary>
    private readonly Client.ObservingHandler observingHandler = new();

    private NSButton clearButton;

    /// <summary>
    /// Last screen passed to Center; a repeat call with the same screen leaves the panel where it
    /// is, so a position the user dragged it to survives.
    /// </summary>
    private NSScreen currentScreen;

    private UIButtonCell editEntryCell;

    private Client.BaseView entryInfoView;

    private UIGrid.UIGrid grid;

    private NSScrollView gridView;

    private UIImageCell iconCell;

    private NSImageView imageView;

    /// <summary>
    /// Set while SearchTimerElapsed replaces the result list, so UpdateListViewHeight calls made
    /// during the replacement return early; the height is recomputed once after the flag is
    /// cleared.
    /// </summary>
    private bool isClearingItems;

    /// <summary>
    /// Source of the results: the table's content and selection are bound to it, and the detail
    /// pane observes its selectionIndexes.
    /// </summary>
    private NSArrayController itemsArray;

    private NSTableView listView;

    private NSScrollView listViewContainer;

    /// <summary>
    /// Height of the result area; it starts at 0, so only the search row shows until results
    /// arrive.
    /// </summary>
    private NSLayoutConstraint listViewHeightConstraint;

    private UITextViewCell macroPreviewCell;

    /// <summary>
    /// Map from repository ID to name, rebuilt on every WindowDidBecomeKey and read by
    /// SearchedConnection.Path through the shared instance; empty when the engine has no repository
    /// support.
    /// </summary>
    private Dictionary<Guid, string> pathRepositories;

    /// <summary>
    /// Search text saved when the panel loses key status and restored when it regains it.
    /// </summary>
    private string preservedSearchValue;

    private NSProgressIndicator progressIndicator;

    private UILabelCell runCell;

    private TerminalCommandField searchField;

    /// <summary>
    /// Debounce timer; each change to SearchValue restarts it, so a search runs only 350 ms after
    /// the last keystroke. As a System.Timers.Timer, its Elapsed handler runs on a thread-pool
    /// thread.
    /// </summary>
    private Timer searchTimer;

    private string searchValue;

    private NSBox separator;

    private NSLayoutConstraint[] separatorConstraints;

    private NSLayoutConstraint separatorHeightConstraint;

    private UILabelCell titleCell;

    private NSBox verticalSeparator;

    private NSLayoutConstraint[] verticalSeparatorConstraints;

    private NSLayoutConstraint verticalSeparatorWidthConstraint;

    /// <summary>
    /// All constructors are private and each ends in Initialize, so the panel is fully built
    /// however it is created; code outside gets it through SharedTerminalCommandPaletteWindow.
    /// </summary>
    private TerminalCommandPaletteWindow() =>
        Initialize();

    private TerminalCommandPaletteWindow(NSCoder coder) : base(coder) =>
        Initialize();

    private TerminalCommandPaletteWindow(NativeHandle handle) : base(handle) =>
        Initialize();

    private TerminalCommandPaletteWindow(NSObjectFlag t) : base(t) =>
        Initialize();

    /// <summary>
    /// Creates the panel on first access and returns the same instance afterwards, so search text,
    /// layout and cached repository names persist between showings.
    /// </summary>
    public static TerminalCommandPaletteWindow SharedTerminalCommandPaletteWindow
    {
        get
        {
            if (sharedTerminalCommandPaletteWindow is null)
            {
                sharedTerminalCommandPaletteWindow = new TerminalCommandPaletteWindow();
            }

            return sharedTerminalCommandPaletteWindow;
        }
    }

    public ConnectionEngine Engine { get; private set; }

    /// <summary>
    /// Exported so the search field's value binding and the clear button's hidden binding can reach
    /// it by key-value coding under the key "searchValue".
    /// </summary>
    [Export("searchValue")]
    private string SearchValue
    {
        get => searchValue;
        set
        {
            // The manual Will/DidChangeValue pair notifies bound views, including the clear
            // button, when the value is set from code such as ClearSearchField or
            // WindowDidResignKey.
            WillChangeValue("searchValue");
            searchValue = value;
            DidChangeValue("searchValue");

            // Stopping and then starting resets the 350 ms countdown, which turns rapid typing
            // into a single search.
            searchTimer.Stop();
            searchTimer.Start();
        }
    }

    /// <summary>
    /// Centres the panel horizontally in the screen's visible frame and puts its top edge
    /// WINDOW_LOCATION_OFFSET points above the vertical middle. Example: a visible frame at origin
    /// 0 sized 1440 by 900 and a panel of 800 by 48 give X = (1440 - 800) / 2 = 320 and Y = 900 -
    /// 450 - 48 + 100 = 502, so the top edge sits at 550.
    /// </summary>
    public void Center(NSScreen screenToCenterIn)
    {
        if (currentScreen is null || !currentScreen.Equals(screenToCenterIn))
        {
            currentScreen = screenToCenterIn;
            var windowLocationPoint = new CGPoint
            {
                X = screenToCenterIn.VisibleFrame.Left + ((screenToCenterIn.VisibleFrame.Width - Frame.Width) / 2),
                Y = screenToCenterIn.VisibleFrame.Bottom - (screenToCenterIn.VisibleFrame.Height / 2) - Frame.Height + WINDOW_LOCATION_OFFSET
            };
            SetFrameOrigin(windowLocationPoint);
        }
    }

    /// <summary>
    /// Reassigns the currently held Engine through LoadEngine.
    /// </summary>
    public void ClearEngine(bool doOnEngineChanged = true) =>
        LoadEngine(Engine);

    /// <summary>
    /// Supplies a TableRowView for every row, so its DrawSelection override draws the selection.
    /// </summary>
    [Export("tableView:rowViewForRow:")]
    public NSTableRowView GetRowViewForRow(NSTableView tableView, nint row) =>
        new TableRowView();

    public void LoadEngine(ConnectionEngine engine)
    {
        Engine = engine;
    }

    /// <summary>
    /// Adds the 1-point line under the search row, spanning the full content width 13 points below
    /// the search icon; repeated calls do nothing while it is already attached.
    /// </summary>
    private void AddHorizontalSeparatorToView()
    {
        if (ContentView is null)
        {
            return;
        }

        if (separator is not null && ContentView.Subviews.Contains(separator))
        {
            return;
        }

        // After the first call, GetHorizontalSeparator returns the existing box, so removing and
        // re-adding reuse one view while the constraints are created anew each time.
        separator = GetHorizontalSeparator();
        ContentView.AddSubview(separator);
        separatorConstraints =
        [
            NSLayoutConstraint.Create(separator, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1f, 0),
            NSLayoutConstraint.Create(separator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Bottom, 1f, 13),
            NSLayoutConstraint.Create(separator, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1f, 0)
        ];
        ContentView.AddConstraints(separatorConstraints);
        separatorHeightConstraint = NSLayoutConstraint.Create(separator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f,
            1);
        // The height constraint goes on the separator itself because it refers to no other view.
        separator.AddConstraint(separatorHeightConstraint);
    }

    /// <summary>
    /// Adds the 1-point vertical line between the result list and the detail pane, from the
    /// horizontal separator down to the bottom. Its top constraint refers to separator, so
    /// AddHorizontalSeparatorToView must run first, as it does in SearchTimerElapsed.
    /// </summary>
    private void AddVerticalSeparatorToView()
    {
        if (ContentView is null)
        {
            return;
        }

        // Returns early when the vertical separator is already attached. Otherwise a separator is
        // obtained and attached with new constraints.
        if (verticalSeparator is not null && ContentView.Subviews.Contains(verticalSeparator))
        {
            return;
        }

        verticalSeparator = GetVerticalSeparator();
        ContentView.AddSubview(verticalSeparator);
        verticalSeparatorConstraints =
        [
            NSLayoutConstraint.Create(verticalSeparator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, separator, NSLayoutAttribute.Bottom, 1f, 0),
            NSLayoutConstraint.Create(verticalSeparator, NSLayoutAttribute.Left, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Right, 1f, 0),
            NSLayoutConstraint.Create(verticalSeparator, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1f, 0)
        ];
        ContentView.AddConstraints(verticalSeparatorConstraints);
        verticalSeparatorWidthConstraint = NSLayoutConstraint.Create(verticalSeparator, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 1);
        verticalSeparator.AddConstraint(verticalSeparatorWidthConstraint);
    }

    private void butOpenConnection_OnClick(object sender, EventArgs e)
    {
        // Runs the selected item with ItemAction.Open, which, like Select, launches the macro
        // tool; only Edit behaves differently.
        SearchFieldEnterKeyPressed(ItemAction.Open);
    }

    private void ClearSearchField(object sender, EventArgs e)
    {
        // Setting the property rather than the field notifies the bindings and restarts the timer,
        // so the list empties after the debounce.
        SearchValue = string.Empty;
    }

    /// <summary>
    /// Builds the right-hand detail pane: a row with an icon and large title, a row with the run
    /// label and an edit button, and a read-only text view for the command line, all inside a
    /// UIGrid view inset 20 points on each side. It needs itemsArray to exist because it starts
    /// observing that controller; Initialize creates the controller first.
    /// </summary>
    private Client.BaseView CreateEntryInfoView()
    {
        grid = new UIGrid.UIGrid(Class.Name);
        var box = grid.CreateBox();

        // Every change of the selected result calls SelectionChanged, which fills the cells
        // created below.
        observingHandler.StartObserving(itemsArray, "selectionIndexes", NSKeyValueObservingOptions.New, SelectionChanged);

        // Title
        iconCell = new UIImageCell(new NSImage(), 40);
        titleCell = new UILabelCell(string.Empty, 395, 48, true);
        titleCell.NativeLabel.Alignment = NSTextAlignment.Left;
        titleCell.NativeLabel.Font = NSFont.SystemFontOfSize(24);
        titleCell.TopPadding = 12;
        // The title row is 50 high: a 40-point icon next to a 395-wide, 24-point label padded 12
        // from the top.
        box.CreateRow(50, iconCell, titleCell);

        // Run
        runCell = new UILabelCell(UIResources.lblRun, 430);
        runCell.NativeLabel.Alignment = NSTextAlignment.Left;

        editEntryCell = new UIButtonCell(Resources.EditEntryTemplate);
        editEntryCell.LeftPadding = 1;
        // The edit button opens the editor for the selected connection without running it.
        editEntryCell.Activated += OnEditEntryCell_OnActivated;

        box.CreateStandardRow(runCell, editEntryCell);

        // MacroPreviewCell
        macroPreviewCell = new UITextViewCell(100.0f);
        macroPreviewCell.NativeTextView.Editable = false;
        box.CreateStandardRow(macroPreviewCell);

        // Grid view
        var view = new Client.BaseView(Engine);
        view.TranslatesAutoresizingMaskIntoConstraints = false;
        gridView = grid.GetView();

        view.AddSubview(gridView);
        view.AddConstraints(
        [
            NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1.0f, 20),
            NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1.0f, -20),
            NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1.0f, 0),
            NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1.0f, 0)
        ]);

        return view;
    }

    /// <summary>
    /// Returns the existing separator when there is one; a new box is made only the first time, and
    /// its height comes from a constraint.
    /// </summary>
    private NSBox GetHorizontalSeparator()
    {
        if (separator is not null)
        {
            return separator;
        }

        var newSeparator = new NSBox(new CGRect(0, 0, 460, 0))
        {
            BoxType = NSBoxType.NSBoxCustom,
            BorderColor = Client.ColorConstants.Border,
            TitlePosition = NSTitlePosition.NoTitle,
            TranslatesAutoresizingMaskIntoConstraints = false
        };
        return newSeparator;
    }

    /// <summary>
    /// Returns the SearchedItem behind the table's selected row, or null when SelectedRow is -1 or
    /// not below RowCount. It reads through itemsArray's arranged objects because the table content
    /// is bound to them.
    /// </summary>
    private SearchedItem GetSelectedSearchedItem()
    {
        if (listView.SelectedRow == -1 || !(listView.SelectedRow < listView.RowCount))
        {
            return null;
        }

        var selectedObject = itemsArray.ArrangedObjects()[listView.SelectedRow];
        return selectedObject as SearchedItem;
    }

    /// <summary>
    /// Follows the same reuse rule as GetHorizontalSeparator; the box starts with no frame because
    /// constraints give it its size.
    /// </summary>
    private NSBox GetVerticalSeparator()
    {
        if (verticalSeparator is not null)
        {
            return verticalSeparator;
        }

        var newSeparator = new NSBox
        {
            BoxType = NSBoxType.NSBoxCustom,
            BorderColor = Client.ColorConstants.Border,
            TitlePosition = NSTitlePosition.NoTitle,
            TranslatesAutoresizingMaskIntoConstraints = false
        };
        return newSeparator;
    }

    [Export("tableView:viewForTableColumn:row:")]
    private NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
    {
        var cell = new TableCellView();
        var rowView = tableView.GetRowView(row, true);
        cell.Bind(new NSString("selected"), rowView, "selected", ObjectHelper.NSDictionaryEmpty);
        return cell;
    }

    /// <summary>
    /// Builds the whole panel once per instance. The style makes it a titled, full-size-content,
    /// non-activating floating panel with a hidden title and hidden standard buttons, so it can
    /// take keyboard focus without bringing the app forward; the app is activated only when a
    /// connection runs. The starting size is 800 by 48, the search row alone.
    /// </summary>
    private void Initialize()
    {
        FloatingPanel = true;
        StyleMask = NSWindowStyle.Titled | NSWindowStyle.FullSizeContentView | NSWindowStyle.NonactivatingPanel;
        HidesOnDeactivate = false;
        Level = NSWindowLevel.Floating;
        MovableByWindowBackground = true;
        TitlebarAppearsTransparent = true;
        TitleVisibility = NSWindowTitleVisibility.Hidden;
        ShowsToolbarButton = false;

        isClearingItems = false;

        var fullScreenButton = StandardWindowButton(NSWindowButton.FullScreenButton);
        if (fullScreenButton is not null)
        {
            fullScreenButton.Hidden = true;
        }

        var closeButton = StandardWindowButton(NSWindowButton.CloseButton);
        if (closeButton is not null)
        {
            closeButton.Hidden = true;
        }

        var miniaturizeButton = StandardWindowButton(NSWindowButton.MiniaturizeButton);
        if (miniaturizeButton is not null)
        {
            miniaturizeButton.Hidden = true;
        }

        var zoomButton = StandardWindowButton(NSWindowButton.ZoomButton);
        if (zoomButton is not null)
        {
            zoomButton.Hidden = true;
        }

        SetFrame(new CGRect(0, 0, 800, 48), false);
        ContentView.SetFrameSize(Frame.Size);

        // Losing key status hides and resets the panel; gaining it reloads the engine and
        // refocuses the field.
        DidResignKey += WindowDidResignKey;
        DidBecomeKey += WindowDidBecomeKey;

        searchTimer = new Timer(350);
        searchTimer.Elapsed += SearchTimerElapsed;

        // The search icon sits at 12,12 and is 24 points square; the spinner below sits at 8,8
        // with size 32, so both are centred on the same point (24,24) and
        // SetProgressIndicatorVisibility can swap one for the other.
        imageView = new NSImageView
        {
            Image = Resources.SearchTemplate,
            ImageScaling = NSImageScale.ProportionallyUpOrDown
        };
        ContentView.AddSubview(imageView);
        imageView.TranslatesAutoresizingMaskIntoConstraints = false;
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1f, 12),
            NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1f, 12)
        ]);
        imageView.AddConstraints(
        [
            NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 24),
            NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 24)
        ]);

        progressIndicator = new NSProgressIndicator();
        progressIndicator.Style = NSProgressIndicatorStyle.Spinning;
        progressIndicator.ControlSize = NSControlSize.Regular;
        progressIndicator.Hidden = true;
        ContentView.AddSubview(progressIndicator);
        progressIndicator.TranslatesAutoresizingMaskIntoConstraints = false;
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1f, 8),
            NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1f, 8)
        ]);
        progressIndicator.AddConstraints(
        [
            NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 32),
            NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 32)
        ]);

        // Field
        searchField = new TerminalCommandField
        {
            Bordered = false,
            DrawsBackground = false,
            FocusRingType = NSFocusRingType.None,
            Font = NSFont.SystemFontOfSize(19)
        };
        searchField.OnEnterKeyPressed += SearchFieldEnterKeyPressed;
        searchField.OnEscapeKeyPressed += SearchFieldEscapeKeyPressed;
        searchField.OnUpKeyPressed += SearchFieldUpKeyPressed;
        searchField.OnDownKeyPressed += SearchFieldDownKeyPressed;

        // These options push every keystroke into searchValue at once, instead of at the end of
        // editing, and show the terminal command text as a placeholder when the value is null or
        // nothing is selected.
        var bindingOptions = NSDictionary.FromObjectsAndKeys(new NSObject[]
        {
            NSNumber.FromBoolean(true),
            new NSString(UIResources.gbTerminalCommand),
            new NSString(UIResources.gbTerminalCommand)
        }, new NSObject[]
        {
            Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption,
            Client.AppkitConstants.NSNullPlaceholderBindingOption,
            Client.AppkitConstants.NSNoSelectionPlaceholderBindingOption
        });

        // Two-way binding to the exported SearchValue; typing sets it and so restarts the search
        // timer.
        searchField.Bind(new NSString("value"), this, "searchValue", bindingOptions);
        ContentView.AddSubview(searchField);
        searchField.TranslatesAutoresizingMaskIntoConstraints = false;
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1f, 8),
            NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1f, 12)
        ]);
        searchField.AddConstraint(NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 24));

        clearButton = new NSButton();
        clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
        clearButton.BezelStyle = NSBezelStyle.SmallSquare;
        clearButton.ImagePosition = NSCellImagePosition.ImageOnly;
        clearButton.ImageScaling = NSImageScale.ProportionallyDown;
        clearButton.Image = NSImage.ImageNamed(NSImageName.InvalidDataFreestandingTemplate);
        clearButton.Bordered = false;
        clearButton.Activated += ClearSearchField;

        // The transformer on the hidden binding hides the button whenever searchValue is null or
        // empty.
        clearButton.Bind(new NSString("hidden"), this, "searchValue", NSDictionary.FromObjectAndKey(new Client.IsNullOrEmptyTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));

        ContentView.AddSubview(clearButton);
        clearButton.TranslatesAutoresizingMaskIntoConstraints = false;
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, searchField, NSLayoutAttribute.Right, 1f, 8),
            NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1f, 17),
            NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1f, -22)
        ]);
        clearButton.AddConstraints(
        [
            NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 14),
            NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 14)
        ]);

        // Create List view
        listViewContainer = new NSScrollView(new CGRect(0, 0, 325, RESULT_LIST_VIEW_HEIGHT))
        {
            BorderType = NSBorderType.NoBorder,
            HasVerticalScroller = true,
            AutohidesScrollers = true,
            DrawsBackground = false
        };

        // Rows are 44 points, matching the per-item factor in UpdateListViewHeight and the layout
        // of TableCellView. RefusesFirstResponder keeps keyboard focus in the search field, from
        // where the arrow keys move the selection; the table and the controller both disallow an
        // empty selection.
        listView = new NSTableView(new CGRect(0, 0, 325, RESULT_LIST_VIEW_HEIGHT))
        {
            HeaderView = null,
            BackgroundColor = NSColor.Clear,
            RowHeight = 44,
            AllowsMultipleSelection = false,
            RefusesFirstResponder = true,
            IntercellSpacing = new CGSize(0, 0),
            AllowsEmptySelection = false,
            Delegate = this
        };

        // NSTableView's style property is available from Big Sur on, so the plain style is set
        // only there.
        if (Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur)
        {
            listView.Style = NSTableViewStyle.Plain;
        }

        listView.DoubleClick += ListViewDoubleClick;

        var column = new NSTableColumn("SingleColumn")
        {
            Width = 325
        };
        listView.AddColumn(column);

        itemsArray = new NSArrayController
        {
            AvoidsEmptySelection = true
        };

        // Content and selection both go through itemsArray, so selecting a row updates the
        // controller's selectionIndexes and fires the observer set up in CreateEntryInfoView.
        listView.Bind(new NSString("content"), itemsArray, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
        listView.Bind(new NSString("selectionIndexes"), itemsArray, "selectionIndexes", ObjectHelper.NSDictionaryEmpty);

        listViewContainer.DocumentView = listView;
        listViewContainer.TranslatesAutoresizingMaskIntoConstraints = false;
        ContentView.AddSubview(listViewContainer);
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1f, 0),
            NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1f, 0),
            NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Bottom, 1f, 14)
        ]);
        listViewContainer.AddConstraints(
        [
            NSLayoutConstraint.Create(listView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Left, 1f, 0),
            NSLayoutConstraint.Create(listView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Top, 1f, 0),
            NSLayoutConstraint.Create(listView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Right, 1f, 0)
        ]);
        // Created with constant 0 and animated by UpdateListViewHeight. The list container and the
        // detail pane are both pinned to the content bottom, so this constant sets the panel's
        // height below the search row.
        listViewHeightConstraint = NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
        ContentView.AddConstraints(
        [
            listViewHeightConstraint,
            NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 325)
        ]);

        // Created after itemsArray and listView because it observes the controller and
        // SelectionChanged reads the table. The widths add up to 325 for the list, 1 for the gap
        // and 545 for the detail pane.
        entryInfoView = CreateEntryInfoView();
        ContentView.AddSubview(entryInfoView);
        ContentView.AddConstraints(
        [
            NSLayoutConstraint.Create(entryInfoView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 545),
            NSLayoutConstraint.Create(entryInfoView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Right, 1f, 1),
            NSLayoutConstraint.Create(entryInfoView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1f, 0),
            NSLayoutConstraint.Create(entryInfoView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1f, 0),
            NSLayoutConstraint.Create(entryInfoView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Bottom, 1f, 14)
        ]);
    }

    private void ListViewDoubleClick(object sender, EventArgs e)
    {
        // Double-clicking a row acts like pressing Return.
        SearchFieldEnterKeyPressed();
    }

    /// <summary>
    /// Opens the editor for the selected connection through a one-item VirtualConnectionSource, and
    /// refreshes the connections only when the editor reports a change. Other SearchedItem kinds
    /// are ignored.
    /// </summary>
    private void OnEditEntryCell_OnActivated(object sender, EventArgs e)
    {
        var selectedSearchedItem = GetSelectedSearchedItem();

        if (selectedSearchedItem is null)
        {
            return;
        }

        if (selectedSearchedItem is SearchedConnection searchedConnection)
        {
            var virtualConnSource = new VirtualConnectionSource(new [] { searchedConnection.Connection });
            var entryModified = ActionManager.EditConnection(Engine, virtualConnSource);
            if (entryModified)
            {
                ActionManager.RefreshConnections(Engine);
            }
        }
    }

    private void RemoveHorizontalSeparatorFromView()
    {
        if (ContentView.Subviews.Contains(separator))
        {
            ContentView.RemoveConstraints(separatorConstraints);
            separator.RemoveFromSuperview();
        }
    }

    private void RemoveVerticalSeparatorFromView()
    {
        if (ContentView.Subviews.Contains(verticalSeparator))
        {
            ContentView.RemoveConstraints(verticalSeparatorConstraints);
            verticalSeparator.RemoveFromSuperview();
        }
    }

    /// <summary>
    /// Moves the selection one row down. With no selection it picks the first row; on the last row
    /// it stays put without wrapping; the new row is then scrolled into view. With no rows nothing
    /// happens.
    /// </summary>
    private void SearchFieldDownKeyPressed()
    {
        var hasRows = listView.RowCount > 0;

        if (hasRows)
        {
            var noRowSelected = listView.SelectedRowCount == 0;
            if (noRowSelected)
            {
                listView.SelectRow(0, false);
            }
            else if (listView.SelectedRow < listView.RowCount - 1)
            {
                listView.SelectRow(listView.SelectedRow + 1, false);
            }
            
            var hasSelection = listView.SelectedRow > -1;
            if (hasSelection)
            {
                listView.ScrollRowToVisible(listView.SelectedRow);
            }
        }
    }

    private void SearchFieldEnterKeyPressed()
    {
        SearchFieldEnterKeyPressed(ItemAction.Select);
    }

    /// <summary>
    /// Runs the selected result. It hides the panel first, then makes the main view able to show
    /// the connection: private connections need Private mode, global ones Global mode, and others
    /// Normal mode plus, when repositories are supported, the connection's own repository. If any
    /// of that changed, the launch waits 250 ms and then runs through ThreadManager.Invoke;
    /// otherwise it runs at once.
    /// </summary>
    private void SearchFieldEnterKeyPressed(ItemAction itemAction)
    {
        // Does nothing when there is no selection or the first selected object is not a
        // SearchedItem.
        if (itemsArray.SelectedObjects is null || itemsArray.SelectedObjects.Length == 0)
        {
            return;
        }
        
        if (itemsArray.SelectedObjects[0] is not SearchedItem selectedObject)
        {
            return;
        }

        OrderOut(this);

        if (selectedObject is SearchedConnection selectedConnection)
        {
            var connection = selectedConnection.Connection;
            if (connection is null)
            {
                return;
            }

            var shouldRefresh = false;
            
            if (connection.IsPrivate)
            {
                if (Kernel.UIService.ViewMode != ViewMode.Private)
                {
                    Kernel.UIService.ViewMode = ViewMode.Private;
                    shouldRefresh = true;
                }
            }
            else if (connection.IsGlobal)
            {
                if (Kernel.UIService.ViewMode != ViewMode.Global)
                {
                    Kernel.UIService.ViewMode = ViewMode.Global;
                    shouldRefresh = true;
                }
            }
            else
            {
                if (Kernel.UIService.ViewMode is not ViewMode.Normal)
                {
                    Kernel.UIService.ViewMode = ViewMode.Normal;
                    shouldRefresh = true;
                }

                // The repository is compared by data source ID and repository ID; switching it
                // also refreshes the repository list in the main form.
                if (RepositoryManager.IsSupported(Engine) &&
                    !RepositoryManager.IsCurrentRepository(connection.DataSourceID.ToString(), connection.RepositoryID))
                {
                    RepositoryManager.ChangeRepository(Engine, connection.RepositoryID.ToGuid(), false);
                    Kernel.UIService.FrmMain.RefreshRepositories();
                    shouldRefresh = true;
                }
            }

            // Activates the app, which the panel itself does not do, and looks the connection up
            // again by ID after a possible mode or repository switch; if it is gone, nothing runs.
            // Edit opens the editor when the connection type supports it. Otherwise the filter is
            // cleared and the macro script tool runs in ConnectTool mode, with the current
            // embedded view's connection, if any, passed before the chosen one.
            Action action = () =>
            {
                NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
                connection = ConnectionManager.Connections.FirstOrDefault(conn => conn.ID == connection.ID);   // Connection System could've been refreshed
                if (connection is null)
                {
                    return;
                }

                if (itemAction is ItemAction.Edit && ConnectionTypeManager.IsSupported(Engine, connection))
                {
                    ActionManager.EditConnection(Engine, connection);
                    return;
                }

                FilterManager.Filter = string.Empty;
                ActionManager.ExecuteMacroScriptTool(Engine, EmbeddedViewManager.CurrentEmbeddedView?.Connection, connection, ExecuteMacroScriptMode.ConnectTool);
                this.OrderOut(this);
            };

            if (shouldRefresh)
            {
                // Let's give some time for transition to be completed
                Task.Delay(250).ContinueWith(task => ThreadManager.Invoke(action));
            }
            else
            {
                action.Invoke();
            }
        }
    }

    private void SearchFieldEscapeKeyPressed()
    {
        // Escape hides the panel without running anything.
        OrderOut(this);
    }

    /// <summary>
    /// Mirror of SearchFieldDownKeyPressed: with no selection it picks the last row, on the first
    /// row it stays put, otherwise it moves up one; the row is then scrolled into view.
    /// </summary>
    private void SearchFieldUpKeyPressed()
    {
        var hasRows = listView.RowCount > 0;
        if (hasRows)
        {
            var noRowSelected = listView.SelectedRowCount == 0;
            if (noRowSelected)
            {
                listView.SelectRow(listView.RowCount - 1, false);
            }
            else if (listView.SelectedRow > 0)
            {
                listView.SelectRow(listView.SelectedRow - 1, false);
                
            }

            var hasSelection = listView.SelectedRow > -1;
            if (hasSelection)
            {
                listView.ScrollRowToVisible(listView.SelectedRow);
            }
        }
    }

    /// <summary>
    /// Runs on the timer's thread. It stops the timer so each pause in typing gives one search,
    /// shows the spinner, builds the results and hands the UI update to ThreadManager.Invoke.
    /// Errors are logged and shown, and the finally block hides the spinner on both paths.
    /// </summary>
    private void SearchTimerElapsed(object sender, ElapsedEventArgs e)
    {
        searchTimer.Stop();
        SetProgressIndicatorVisibility(true);
        try
        {
            Connection[] items;
            // Empty search text gives an empty list, which collapses the result area and removes
            // both separators.
            if (string.IsNullOrEmpty(SearchValue))
            {
                items = new Connection[0];
            }
            else
            {
                // Keeps connections whose expanded name contains the search text, compared in
                // lower case, whose tool type is the terminal command palette and whose palette
                // availability is not explicitly False. For duplicate IDs the first occurrence is
                // kept; results are ordered by main group, then by expanded name. Example:
                // searching "db" matches "Prod DB" and "dbserver" but not "Web".
                items = ConnectionManager.Connections
                    .Where(connection => connection is not null &&
                                         ConnectionExtensions.GetNameExpanded(connection, Engine).NullToEmpty().ToLower().Contains(SearchValue.NullToEmpty().ToLower()) &&
                                         connection.Tools.ConnectionType is SessionToolConnectionType.TerminalCommandPalette &&
                                         connection.Tools.TerminalCommandPaletteAvailability is not DefaultBoolean.False)
                    .DistinctBy(connection => connection.ID)
                    .OrderBy(connection => connection.GroupMain)
                    .ThenBy(connection => ConnectionExtensions.GetNameExpanded(connection, Engine))
                    .ToArray();
            }

            // Each connection is wrapped in a SearchedConnection so the table cells can bind to
            // its exported image, name, path and isVault keys.
            var searchedItems = items.Select(c => new SearchedConnection(Engine, c)).Cast<SearchedItem>().ToArray();

            ThreadManager.Invoke(() =>
            {
                // The flag stops UpdateListViewHeight while Clear and AddObjects change the
                // selection; the height is set once below, after the new list is complete.
                isClearingItems = true;

                itemsArray.Clear();
                if (searchedItems.Length > 0)
                {
                    itemsArray.AddObjects(NSArray.FromObjects(searchedItems));
                    if (listView.RowCount > 0)
                    {
                        // Selecting the first row fills the detail pane with the top result.
                        listView.SelectRow(0, false);
                    }
                }

                isClearingItems = false;
                UpdateListViewHeight();
                // The separators are shown only while there are results.
                if (itemsArray.GetCount() == 0)
                {
                    RemoveHorizontalSeparatorFromView();
                    RemoveVerticalSeparatorFromView();
                }
                else
                {
                    AddHorizontalSeparatorToView();
                    AddVerticalSeparatorToView();
                }
            });
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
            UIManager.ShowErrorDetailMessage(ex);
        }
        finally
        {
            SetProgressIndicatorVisibility(false);
        }
    }

    /// <summary>
    /// Called by the selectionIndexes observer. Fills the detail pane's icon, title and
    /// command-line preview from the selected connection, then recomputes the list height, which
    /// depends on the grid's minimum size. Returns without changes when nothing is selected.
    /// </summary>
    private void SelectionChanged()
    {
        var selectedSearchedItem = GetSelectedSearchedItem();
        if (selectedSearchedItem is null)
        {
            return;
        }

        if (selectedSearchedItem is SearchedConnection searchedConnection)
        {
            iconCell.NativeImage.Image = searchedConnection.Image;
            titleCell.NativeLabel.StringValue = searchedConnection.Name;
            macroPreviewCell.NativeTextView.Value = searchedConnection.Connection.CommandLine.ReplaceXmlLine();

            ThreadManager.Invoke(UpdateListViewHeight);
        }
    }

    private void SetProgressIndicatorVisibility(bool visible)
    {
        // Goes through ThreadManager.Invoke because SearchTimerElapsed calls it from the timer
        // thread; the spinner and the search icon trade places, one hidden while the other shows.
        ThreadManager.Invoke(() =>
        {
            progressIndicator.Hidden = !visible;
            if (visible)
            {
                progressIndicator.StartAnimation(this);
            }
            else
            {
                progressIndicator.StopAnimation(this);
            }

            imageView.Hidden = visible;
        });
    }

    /// <summary>
    /// Computes the result area height as the larger of 44 points per item and the detail grid's
    /// minimum height plus 80, clamped to 0..345, or 0 when there are no items. Example: 3 items
    /// and a grid minimum of 200 give max(132, 280) = 280; 10 items give 440, clamped to 345. An
    /// unchanged height returns early; otherwise the constraint is animated over 0.1 s.
    /// </summary>
    private void UpdateListViewHeight()
    {
        if (isClearingItems)
        {
            return;
        }

        var newHeight = 0;
        if (itemsArray.GetCount() > 0)
        {
            // The grid is measured through ThreadManager.InvokeAndReturn because this method may
            // run off the main thread.
            var gridMinHeight = ThreadManager.InvokeAndReturn(() => grid.GetMinimumSize().Height + 80);
            newHeight = Math.Clamp(Math.Max((int)itemsArray.GetCount() * 44, (int)gridMinHeight), 0, RESULT_LIST_VIEW_HEIGHT);
        }

        if (newHeight == listViewHeightConstraint.Constant)
        {
            return;
        }

        Action updateListViewHeightAction = () =>
        {
            NSAnimationContext.RunAnimation(ctx =>
                {
                    ctx.Duration = 0.1;
                    ctx.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);
                    listViewHeightConstraint.Animator.Constant = newHeight;
                }, () =>
                {
                    var gridSize = grid.GetMinimumSize();
                });
        };

        // The animation is started directly on the main thread and handed to ThreadManager.Invoke
        // from any other thread.
        if (ThreadManager.IsMainThread)
        {
            updateListViewHeightAction();
        }
        else
        {
            ThreadManager.Invoke(() =>
            {
                updateListViewHeightAction();
            });
        }
    }

    /// <summary>
    /// Picks up the current UI engine and rebuilds the repository name cache used by result paths.
    /// It then restores the search text saved on the last hide, which restarts the search timer,
    /// and focuses the field with its text selected so typing replaces it.
    /// </summary>
    private void WindowDidBecomeKey(object sender, EventArgs e)
    {
        LoadEngine(EngineCurrencyManager.CurrentUIEngine);
        pathRepositories = RepositoryManager.IsSupported(Engine) ?
            RepositoryManager.Repositories.ToDictionary(repo => repo.ID, repo => repo.Name) :
            new Dictionary<Guid, string>();

        if (!string.IsNullOrEmpty(preservedSearchValue))
        {
            SearchValue = preservedSearchValue;
        }

        if (searchField is not null)
        {
            MakeFirstResponder(searchField);
            searchField.SelectText(this);
        }
    }

    private void WindowDidResignKey(object sender, EventArgs args)
    {
        // Saves the search text, clears it so the list empties after the debounce, and hides the
        // panel; WindowDidBecomeKey restores the saved text the next time.
        preservedSearchValue = SearchValue;
        SearchValue = string.Empty;
        OrderOut(this);
    }
    
    /// <summary>
    /// Result item for one connection; every exported value is computed on read from the connection
    /// and the engine.
    /// </summary>
    private class SearchedConnection : SearchedItem
    {
        private readonly Connection connection;
        
        public SearchedConnection(ConnectionEngine engine, Connection connection)
        {
            Engine = engine;
            this.connection = connection;
        }

        public Connection Connection => connection;

        public ConnectionEngine Engine { get; set; }

        /// <summary>
        /// Large image that the cell shows at 32 points and the detail pane shows in its icon cell.
        /// </summary>
        public override NSImage Image => (NSImage)ConnectionExtensions.GetLargeImage(connection, Engine);

        /// <summary>
        /// Connections are never vaults, so the vault badge in TableCellView stays hidden for them.
        /// </summary>
        public override bool IsVault => false;

        public override string Name => ConnectionExtensions.GetNameFormatted(connection, Engine);

        /// <summary>
        /// Builds the breadcrumb shown under the name: a first part for where the connection lives,
        /// then each backslash-separated part of its main group, joined with " ▸ ". The first part
        /// is the private or system vault label; otherwise the cached repository name, left out if
        /// missing; otherwise the current engine's root connection name, or the data source name
        /// when that is empty or matches the default root name ignoring case. Example: a private
        /// connection in "Servers\Linux" gives the private vault label ▸ Servers ▸ Linux.
        /// </summary>
        public override string Path
        {
            get
            {
                var fullPathParts = new List<string>();

                if (connection.IsPrivate)
                {
                    fullPathParts.Add(UIResources.lblPrivateVault);
                }
                else if (connection.IsGlobal)
                {
                    fullPathParts.Add(UIResources.lblSystemVault);
                }
                else if (RepositoryManager.IsSupported(Engine))
                {
                    if (SharedTerminalCommandPaletteWindow.pathRepositories is not null &&
                        SharedTerminalCommandPaletteWindow.pathRepositories.TryGetValue(connection.RepositoryID.ToGuid(), out var repoPath))
                    {
                        fullPathParts.Add(repoPath);
                    }
                }
                else
                {
                    var sourceName = EngineCurrencyManager.CurrentUIEngine.RootConnection.Name;
                    if (sourceName.ToUpper() == RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper() ||
                        string.IsNullOrEmpty(sourceName))
                    {
                        sourceName = EngineCurrencyManager.CurrentUIEngine.DataSource.Name;
                    }
                    
                    fullPathParts.Add(sourceName);
                }
                
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    fullPathParts.AddRange(connection.GroupMain.Split("\\"));
                }

                return string.Join(" ▸ ", fullPathParts);
            }
        }
    }

    /// <summary>
    /// Base for the table items; the Export attributes publish the four properties under the keys
    /// that TableCellView binds through objectValue.
    /// </summary>
    private abstract class SearchedItem : NSObject
    {
        [Export("image")]
        public abstract NSImage Image { get; }

        [Export("isVault")]
        public abstract bool IsVault { get; }

        [Export("name")]
        public abstract string Name { get; }

        [Export("path")]
        public abstract string Path { get; }
    }
    
    /// <summary>
    /// Cell for one 44-point result row: a 32-point icon with a 16-point vault badge over its lower
    /// right corner, the name on top and the path beneath, both truncated in the middle.
    /// </summary>
    private class TableCellView : NSTableCellView
    {
        /// <summary>
        /// Badge image shared by every cell and drawn on first use.
        /// </summary>
        private static NSImage vaultImage;

        private NSTextField folderField;

        private NSImageView imageView;

        private NSTextField nameField;

        private bool selected;

        private NSImageView vaultImageView;
        
        public TableCellView()
        {
            Initialize();
        }

        public TableCellView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public TableCellView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public TableCellView(NativeHandle handle) : base(handle)
        {
            Initialize();
        }

        public TableCellView(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

        /// <summary>
        /// Draws the badge once: a 16-point filled circle in the ribbon colour with a 12-point
        /// repository icon drawn at 2,2, which centres it with a 2-point margin. LockFocus and
        /// UnlockFocus bracket the drawing so it lands in the image.
        /// </summary>
        private static NSImage VaultImage
        {
            get
            {
                if (vaultImage is null)
                {
                    vaultImage = new NSImage(new CGSize(16, 16));
                    vaultImage.LockFocus();

                    var ribbonColor = (NSColor)Drawing.Color.RibbonColor;
                    ribbonColor.SetFill();

                    var circlePath = NSBezierPath.FromOvalInRect(new CGRect(0, 0, 16, 16));
                    circlePath.Fill();

                    var repoImage = (NSImage)ImageResources.GetSvgImage("Repository", Drawing.Color.WhiteSmoke, 12);
                    repoImage.Draw(new CGPoint(2f, 2f), new CGRect(0, 0, 12, 12), NSCompositingOperation.SourceOver, 1);

                    vaultImage.UnlockFocus();
                }

                return vaultImage;
            }
        }

        /// <summary>
        /// Bound to the row view's selected state in GetViewForItem; turns both labels white on a
        /// selected row and restores the label colours otherwise.
        /// </summary>
        [Export("selected")]
        private bool Selected
        {
            get => selected;
            set
            {
                WillChangeValue("selected");
                selected = value;
                DidChangeValue("selected");

                nameField.TextColor = selected ? NSColor.White : NSColor.Label;
                folderField.TextColor = selected ? NSColor.White : NSColor.SecondaryLabel;
            }
        }

        private void Initialize()
        {
            imageView = new NSImageView(new CGRect(10, 6, 32, 32));
            imageView.Bind(new NSString("value"), this, "objectValue.image", ObjectHelper.NSDictionaryEmpty);
            AddSubview(imageView);

            vaultImageView = new NSImageView(new CGRect(26, 6, 16, 16));
            vaultImageView.Image = VaultImage;
            // The negate transformer hides the badge when isVault is false.
            vaultImageView.Bind("hidden", this, "objectValue.isVault", new BindingOptions
            {
                ValueTransformerName = (string)Client.AppkitConstants.NSNegateBooleanTransformerName
            });

            AddSubview(vaultImageView);

            nameField = new NSTextField(new CGRect(58, 23, 376, 17))
            {
                Font = NSFont.SystemFontOfSize(14),
                TextColor = NSColor.Label,
                Editable = false,
                Selectable = false,
                Bordered = false,
                DrawsBackground = false,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            nameField.Bind(new NSString("value"), this, "objectValue.name", ObjectHelper.NSDictionaryEmpty);
            // The tooltip repeats the name so text truncated in the middle can still be read in
            // full.
            nameField.Bind(new NSString("toolTip"), this, "objectValue.name", ObjectHelper.NSDictionaryEmpty);
            AddSubview(nameField);

            folderField = new NSTextField(new CGRect(58, 7, 376, 14))
            {
                Font = NSFont.SystemFontOfSize(11),
                TextColor = NSColor.SecondaryLabel,
                Editable = false,
                Selectable = false,
                Bordered = false,
                DrawsBackground = false,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            folderField.Bind(new NSString("value"), this, "objectValue.path", ObjectHelper.NSDictionaryEmpty);
            folderField.Bind(new NSString("toolTip"), this, "objectValue.path", ObjectHelper.NSDictionaryEmpty);
            AddSubview(folderField);
        }
    }

    /// <summary>
    /// Row view that changes only how the selection is drawn.
    /// </summary>
    private class TableRowView : NSTableRowView
    {
        public TableRowView()
        {
        }

        public TableRowView(CGRect frameRect) : base(frameRect)
        {
        }

        public TableRowView(NSCoder coder) : base(coder)
        {
        }

        public TableRowView(NativeHandle handle) : base(handle)
        {
        }

        public TableRowView(NSObjectFlag t) : base(t)
        {
        }

        /// <summary>
        /// Fills the whole row bounds with the selected-content background colour, and draws
        /// nothing when highlighting is turned off.
        /// </summary>
        public override void DrawSelection(CGRect dirtyRect)
        {
            if (SelectionHighlightStyle == NSTableViewSelectionHighlightStyle.None)
            {
                return;
            }

            NSColor.SelectedContentBackground.SetFill();
            var path = NSBezierPath.FromRect(Bounds);
            path.Fill();
        }
    }

    /// <summary>
    /// Text field that is its own delegate and turns the field editor's Escape, Return, Down and Up
    /// commands into events, so the panel can drive the result list while focus stays in the field.
    /// </summary>
    private class TerminalCommandField : NSTextField, INSTextFieldDelegate
    {
        public TerminalCommandField()
        {
            Initialize();
        }

        public TerminalCommandField(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public TerminalCommandField(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public TerminalCommandField(NativeHandle handle) : base(handle)
        {
            Initialize();
        }

        public TerminalCommandField(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

        public delegate void KeyDownEvent();

        public event KeyDownEvent OnDownKeyPressed;

        public event KeyDownEvent OnEnterKeyPressed;

        public event KeyDownEvent OnEscapeKeyPressed;

        public event KeyDownEvent OnUpKeyPressed;

        /// <summary>
        /// Maps the field editor's command selector to an event. Returns true only when a matching
        /// handler is subscribed, which consumes the key; any other command, or one with no
        /// subscriber, returns false so the field's default handling runs.
        /// </summary>
        [Export("control:textView:doCommandBySelector:")]
        private bool DoCommand(NSControl control, NSTextView textView, Selector selector)
        {
            KeyDownEvent handler;
            switch (selector.Name)
            {
                case "cancelOperation:":
                    handler = OnEscapeKeyPressed;
                    break;

                case "insertNewline:":
                    handler = OnEnterKeyPressed;
                    break;

                case "moveDown:":
                    handler = OnDownKeyPressed;
                    break;

                case "moveUp:":
                    handler = OnUpKeyPressed;
                    break;

                default:
                    return false;
            }

            if (handler is null)
            {
                return false;
            }

            handler.Invoke();
            return true;
        }

        private void Initialize()
        {
            // Being its own delegate is what sends control:textView:doCommandBySelector: calls to
            // DoCommand.
            Delegate = this;
        }
    }

    /// <summary>
    /// Tells SearchFieldEnterKeyPressed what to do with the chosen connection: Edit opens the
    /// editor when the type supports it, while Select and Open both run the macro script tool.
    /// </summary>
    private enum ItemAction
    {
        Select,
        Open,
        Edit
    }
}
