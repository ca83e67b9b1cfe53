/*
 * Drives a developer debug panel that browses the app's window and view tree, runs repeated
 * connection open/close stress tests, and triggers different kinds of crashes on demand. The
 * outline view lists all application windows except this panel and the highlight window. Selecting
 * a row rebuilds the property and binding tables from the selected view and moves a small
 * borderless highlight window over that view on screen. The password field and the quality view
 * are both bound to passwordModel through key-value observing. AwakeFromNib hands the outline view
 * the delegate created in Initialize, so it only gets a non-null delegate if Initialize ran first.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Daldevel.NativeHelper;
using Foundation;
using ObjCRuntime;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DebugWindowController")]
    public class DebugWindowController : BaseWindowController
    {
        /// <summary>
        /// The values go straight to libc raise, so they must equal the platform's signal numbers.
        /// </summary>
        private enum Signal
        {
            SIGBUS = 10,
            SIGSEGV = 11,
        }
        /// <summary>
        /// Backing store for the exported passwordModel key that both password controls are bound
        /// to.
        /// </summary>
        private NSString passwordModel = StringHelper.NSStringEmpty;
        /// <summary>
        /// The backing fields below are replaced only through their exported setters, which wrap
        /// each change in KVO notifications so bound controls see the new object.
        /// </summary>
        private NSIndexSet selectedStressTests = new NSIndexSet();
        private NSMutableArray stressTests = new NSMutableArray();
        /// <summary>
        /// Borderless overlay created in Initialize that frames the selected view. It is excluded
        /// from the outline's window list so it never lists itself.
        /// </summary>
        private NSWindow burn;
        /// <summary>
        /// Shared by both table data sources and the constraint button, which all read SelectedView
        /// from it.
        /// </summary>
        private DebugOutlineViewDelegate debugOutlineViewDelegate;

        #region Outlets

        [Outlet]
        private NSArrayController acStressTests { get; set; }

        [Outlet]
        private NSButton btnVisualiseConstraints { get; set; }

        [Outlet]
        private NSOutlineView ovWindows { get; set; }

        [Outlet]
        private PasswordQualityView passwordQualityView { get; set; }

        [Outlet]
        private RDMPasswordView passwordView { get; set; }

        [Outlet]
        private NSTableView tvBindingGrid { get; set; }

        [Outlet]
        private NSTableView tvPropertyGrid { get; set; }

        /// <summary>
        /// Disposes each outlet and nulls it, so a second call finds nulls and does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acStressTests != null)
            {
                acStressTests.Dispose();
                acStressTests = null;
            }

            if (btnVisualiseConstraints != null)
            {
                btnVisualiseConstraints.Dispose();
                btnVisualiseConstraints = null;
            }

            if (ovWindows != null)
            {
                ovWindows.Dispose();
                ovWindows = null;
            }

            if (passwordQualityView != null)
            {
                passwordQualityView.Dispose();
                passwordQualityView = null;
            }

            if (passwordView != null)
            {
                passwordView.Dispose();
                passwordView = null;
            }

            if (tvBindingGrid != null)
            {
                tvBindingGrid.Dispose();
                tvBindingGrid = null;
            }

            if (tvPropertyGrid != null)
            {
                tvPropertyGrid.Dispose();
                tvPropertyGrid = null;
            }
        }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public DebugWindowController (IntPtr handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public DebugWindowController (NSCoder coder) : base (coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public DebugWindowController () : base ("DebugWindow")
        {
        }

        #endregion

        #region p/invoke

        [DllImport("libc")]
        static extern int abort();

        /// <summary>
        /// Delivers the signal to the current process.
        /// </summary>
        [DllImport("libc")]
        static extern int raise (Signal signal);

        /// <summary>
        /// "__Internal" resolves the symbol from the running process image rather than from a
        /// separate library.
        /// </summary>
        [DllImport("__Internal")]
        static extern string mono_get_runtime_build_info();

        #endregion

        #region Lifecycle

        public override void AwakeFromNib ()
        {
	        // The cast throws if the window loaded from the XIB is not an NSPanel. WorksWhenModal
	        // lets the panel take input while another window runs modally.
	        base.AwakeFromNib ();
			((NSPanel) Window).WorksWhenModal = true;
	        tvPropertyGrid.RowHeight = 15;
	        tvBindingGrid.RowHeight = 30;

            // Keeps any delegate set in the XIB. The data source is only installed together with
            // this delegate.
            if ((ovWindows.Delegate == null))
            {
	            ovWindows.Delegate = debugOutlineViewDelegate;
                ovWindows.DataSource = new DebugOutlineViewDataSource(this);
            }

            // Populates the outline with the current windows on first display.
            butRefresh(this);

            passwordQualityView.TranslatesAutoresizingMaskIntoConstraints = false;

            passwordView.ShowOptionButton = true;
            passwordView.ShowToggleButton = true;

            // The continuous-update option (1 = on) pushes every keystroke into passwordModel
            // instead of waiting for editing to end. The quality view is bound to the same key, so
            // it re-evaluates as the user types.
            passwordView.TextField.Bind(new NSString("value"), this, "passwordModel", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            passwordQualityView.Bind(new NSString("stringValue"), this, "passwordModel", ObjectHelper.NSDictionaryEmpty);
        }

	    protected override void Initialize()
	    {
		    base.Initialize();

			// Must exist before AwakeFromNib assigns it to the outline view.
			debugOutlineViewDelegate = new DebugOutlineViewDelegate(this);

		    // Starts as a 5x5 window off the left screen edge. SelectionDidChange later resizes it
		    // over the chosen view. Its level is one above modal panels so it draws over them.
		    burn = new NSWindow(new CGRect(-10, 10, 5, 5), NSWindowStyle.Borderless, NSBackingStore.Buffered, false);
		    // The clear, non-opaque background leaves only the HighlightView's drawing visible.
		    burn.BackgroundColor = NSColor.Clear;
		    burn.AlphaValue = 1;
		    burn.IsOpaque = false;
		    burn.Level = NSWindowLevel.ModalPanel + 1;

		    var highlightView = new HighlightView();
		    highlightView.Frame = new CGRect(0, 0, 5, 5);
		    // The autoresizing mask makes the highlight view follow the window when SetFrame
		    // changes its size.
		    highlightView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

		    burn.ContentView = highlightView;
	    }

	    #endregion
        #region Stress Test

        /// <summary>
        /// Looks up the connection once, then runs count cycles. Each cycle opens the connection
        /// through ThreadManager.Invoke, sleeps duration milliseconds on the calling thread, and
        /// closes it. A count of 0 does nothing.
        /// </summary>
        private static void DoStressTest(Guid entryId, int count, int duration)
        {
            Business.Connection connection = EngineCurrencyManager.CurrentUIEngine.FindConnection(entryId);

            for (int i = 0; i < count; i++)
            {
                ThreadManager.Invoke(() => Kernel.ActionService.OpenConnection(connection));
                Thread.Sleep(duration);
                ThreadManager.Invoke(() => Kernel.ConnectionService.CloseConnection(connection));
            }
        }

        /// <summary>
        /// Exported so bindings can show the runtime build string.
        /// </summary>
        [Export("monoVersion")]
        public string MonoVersion
        {
            get
            {
                return mono_get_runtime_build_info();
            }
        }

        /// <summary>
        /// The setter skips the notification when the value is unchanged, so bindings are not
        /// refreshed needlessly.
        /// </summary>
        [Export("passwordModel")]
        public NSString PasswordModel
        {
            get => passwordModel;
            set
            {
                if (passwordModel != value)
                {
                    WillChangeValue("passwordModel");
                    passwordModel = value;
                    DidChangeValue("passwordModel");
                }
            }
        }

		#region StressTests
        [Export("selectedStressTests")]
        public NSIndexSet SelectedStressTests
        {
            get => selectedStressTests;
            set
            {
                WillChangeValue("selectedStressTests");
                selectedStressTests = value;
                DidChangeValue("selectedStressTests");
            }
        }

        [Export("stressTests")]
        public NSMutableArray StressTests
        {
            get => stressTests;
            set
            {
                WillChangeValue("stressTests");
                stressTests = value;
                DidChangeValue("stressTests");
            }
        }
		#endregion

        /// <summary>
        /// Integer division by zero throws DivideByZeroException. The method is exported as "crash"
        /// so it can be invoked by selector.
        /// </summary>
        [Export("crash")]
        private void Crash()
        {
            var a = 0;
            var b = 10 / a;
        }

        /// <summary>
        /// Row model for the stress-test array controller. Count, duration and entryName are
        /// exported for bindings, while EntryId is only read from code.
        /// </summary>
        private class StressTest : NSObject
        {
            [Export("count")]
            public int Count { get; set; }

            [Export("duration")]
            public double Duration { get; set; }

            public Guid EntryId { get; set; }

            [Export("entryName")]
            public string EntryName { get; set; }

            /// <summary>
            /// Converts seconds to whole milliseconds, truncating: a Duration of 1.5 gives 1500,
            /// and 0.0004 gives 0.
            /// </summary>
            public int CalculatedDuration => (int)(Duration * 1000);
        }

        #region Actions

        [Action("Abort:")]
        private void butAbort(NSObject sender)
        {
            // Raises SIGSEGV in this process, so the crash is handled at the signal level rather
            // than as a managed exception.
            raise(Signal.SIGSEGV);
        }

        [Action("butAddStressTest:")]
        private void butAddStressTest(NSObject sender)
        {
            var svc = new StressTestViewController();
            // Adds a row only when the sheet ends with OK. The count and duration are read from
            // the controller's number values.
            if (DialogHelper.RunSheetForController(svc, Window) == DialogResult.OK)
            {
                acStressTests.AddObject(new StressTest { EntryId = svc.EntryId, EntryName = svc.EntryName, Count = svc.TestCount.Int32Value, Duration = svc.Duration.DoubleValue });
            }
        }

        [Action("butRemoveStressTest:")]
        private void butRemoveStressTest(NSObject sender)
        {
            // Removes every selected row at once.
            acStressTests.Remove(acStressTests.SelectedObjects);
        }

        [Action("HardCrash:")]
        private void butHardCrash(NSObject sender)
        {
            // A delay of 0 queues the call on the run loop, so the exception is thrown in a later
            // run-loop pass, outside this action's call stack.
            PerformSelector(new Selector("crash"), null, 0);
        }

        [Action("Refresh:")]
        private void butRefresh(NSObject sender)
        {
            ovWindows.ReloadData();
        }

        [Action("ThreadCrash:")]
        private void butThreadCrash(NSObject sender)
        {
            // Throws on a new background thread instead of the main thread.
            var thread = new Thread(x => Crash());
            thread.Start();
        }

        [Action("throwNativeException:")]
        private void butThrowNativeException(NSObject sender)
        {
            Daldevel.NativeHelper.NativeHelper.ThrowNativeException();
        }

        [Action("UIService:")]
        private void butUIService(NSObject sender)
        {
            DialogHelper.RunAlert(NSAlertStyle.Informational, "UI Service", "Description", "Title", "Test", new[] {"Shortcut1", "Shortcut2", "Shortcut3"});
        }

        [Action("VisualiseConstraints:")]
        private void butVisualiseConstraints(NSObject sender)
        {
            // SelectedView is null when nothing or a window row is selected, and the
            // null-conditional then skips the call.
            var view = debugOutlineViewDelegate.SelectedView;

            view?.Window.VisualizeConstraints(view.Constraints);
        }

        #endregion

        /// <summary>
        /// Two-column source: the "value" column shows values and any other column shows keys, each
        /// converted from string to NSString.
        /// </summary>
        private class DebugDataSource : NSTableViewDataSource
        {
	        private readonly DebugWindowController _caller;
            private readonly NameValueCollection nameValueCollection;

            public DebugDataSource(DebugWindowController controller)
            {
                this._caller = controller;
                this.nameValueCollection = new NameValueCollection();
            }

            public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                // The int indexer of NameValueCollection returns all values stored under the key
                // at that position, joined with commas, and AllKeys supplies the key at the same
                // position.
                return (NSString)(tableColumn.Identifier.ToString() == "value" ? nameValueCollection[(int)row] : nameValueCollection.AllKeys[(int)(long)row]);
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                // Shows no rows while no view is selected, whatever the collection holds.
                return _caller.debugOutlineViewDelegate.SelectedView == null ? 0 : nameValueCollection.Count;
            }
        }

        private class DebugPropertyDataSource : NSTableViewDataSource
        {
            private readonly DebugWindowController _caller;
            private readonly NameValueCollection nameValueCollection = new NameValueCollection();

            /// <summary>
            /// Takes a snapshot of the selected view at construction. SelectionDidChange builds a
            /// new instance on each change, so the values never refresh on their own.
            /// </summary>
            public DebugPropertyDataSource(DebugWindowController controller)
            {
                this._caller = controller;

                var view = _caller.debugOutlineViewDelegate.SelectedView;

                if (view != null)
                {
                    nameValueCollection.Add("Type", view.Description);
                    // Converting to a null view yields the bounds in window coordinates, unlike
                    // Frame, which is in superview coordinates.
                    nameValueCollection.Add("Bounds", view.ConvertRectToView(view.Bounds, null).ToString());
                    nameValueCollection.Add("Frame", view.Frame.ToString());
                    nameValueCollection.Add("FrameSize", view.Frame.Size.ToString());
                    nameValueCollection.Add("IntrinsicContentSize", view.IntrinsicContentSize.ToString());
                    nameValueCollection.Add("FittingSize", view.FittingSize.ToString());
                    nameValueCollection.Add("Tag", view.Tag.ToString());
                    nameValueCollection.Add("Identifier", view.Identifier);
                    nameValueCollection.Add("TranslatesAutoresizingMaskIntoConstraints", view.TranslatesAutoresizingMaskIntoConstraints.ToString());
                    nameValueCollection.Add("AutoresizingMask", view.AutoresizingMask.ToString());

                    var constraints = view.Constraints;
                    if (constraints != null)
                        for (var i = 0; i < constraints.Length; i++)
                        {
                            // Numbering the keys keeps each constraint a separate row; a repeated
                            // key would merge values into one row.
                            nameValueCollection.Add("Constraint " + i, constraints[i].ToString());
                        }
                }
            }

            public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                return (NSString)(tableColumn.Identifier.ToString() == "value" ? nameValueCollection[(int)row] : nameValueCollection.AllKeys[(int)(long)row]);
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                return _caller.debugOutlineViewDelegate.SelectedView == null ? 0 : nameValueCollection.Count;
            }
        }

        private class DebugOutlineViewDataSource : NSOutlineViewDataSource
        {
            private readonly DebugWindowController _caller;

            public DebugOutlineViewDataSource(DebugWindowController controller)
            {
                _caller = controller;
            }

            #region Methods

            /// <summary>
            /// At the root, the filtered window list is rebuilt on every call. The index must match
            /// the count from GetChildrenCount, which applies the same filter. A window's only
            /// child is the superview of its content view, the top of its view tree.
            /// </summary>
            public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
            {
                if (item == null)
                    return NSApplication.SharedApplication.DangerousWindows.Where(x => (x != _caller.Window) && (x != _caller.burn)).ToArray()[(int)childIndex];

                if (item is NSWindow)
                    return ((NSWindow)item).ContentView.Superview;

                var nsView = item as NSView;
                if (nsView != null)
                {
                    return nsView.Subviews[(int)childIndex];
                }

                return null;
            }

            public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
            {
                if (item == null)
                    return NSApplication.SharedApplication.DangerousWindows.Count(x => (x != _caller.Window) && (x != _caller.burn));

                // Matches GetChild, which returns exactly one root view per window.
                if (item is NSWindow)
                    return 1;

                var nsView = item as NSView;
                // Items that are neither windows nor views have no children.
                return nsView?.Subviews.Length ?? 0;
            }

            public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Each row shows the item's Objective-C description.
                return new NSString(item.Description);
            }

            public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
            {
                // Windows are always expandable because they always report one child.
                if (item is NSWindow)
                    return true;

                var nsView = item as NSView;
                return nsView?.Subviews.Any() ?? false;
            }
            #endregion
        }

        private class DebugOutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly DebugWindowController _caller;

            public DebugOutlineViewDelegate(DebugWindowController controller)
            {
                _caller = controller;
            }
            /// <summary>
            /// Row -1 means no selection. Window rows also yield null, since only NSView items are
            /// returned.
            /// </summary>
            public NSView SelectedView
            {
                get
                {
                    if (_caller.ovWindows.SelectedRow > -1)
                    {
                        nuint pszIndexes = (nuint)_caller.ovWindows.SelectedRow;
                        var item = _caller.ovWindows.ItemAtRow((nint)pszIndexes);
                        if (item is NSView)
                        {
                            var view = (NSView)item;
                            return view;
                        }
                    }

                    return null;
                }
            }


            /// <summary>
            /// Hides the old highlight first, then swaps in fresh data sources so both tables show
            /// the new selection.
            /// </summary>
            public override void SelectionDidChange(NSNotification notification)
            {
                if (_caller.burn.IsVisible)
                    _caller.burn.OrderOut(this);

                _caller.tvPropertyGrid.DataSource = new DebugPropertyDataSource(_caller);
                _caller.tvPropertyGrid.ReloadData();
                _caller.tvBindingGrid.DataSource = new DebugDataSource(_caller);
                _caller.tvBindingGrid.ReloadData();

                if (_caller.ovWindows.SelectedRow > -1)
                {
                    nuint pszIndexes = (nuint)_caller.ovWindows.SelectedRow;
                    var item = _caller.ovWindows.ItemAtRow((nint)pszIndexes);
                    if (!(item is NSWindow))
                    {
                        var view = item as NSView;
                        _caller.btnVisualiseConstraints.Enabled = true;
                        // Adds the view's window-coordinate rect to the window's screen origin to
                        // get screen coordinates. For example, a window at (100, 200) and a view
                        // at (10, 20) in it put the highlight at (110, 220) with the view's size.
                        CGRect hostFrame = view.Window.Frame;
                        CGRect viewFrame = view.ConvertRectToView(view.Bounds, null);

                        CGRect rect = new CGRect(hostFrame.X + viewFrame.X, hostFrame.Y + viewFrame.Y, viewFrame.Width, viewFrame.Height);

                        _caller.burn.SetFrame(rect, true);
                        _caller.burn.OrderFront(this);

                        // The early return leaves the constraint button enabled. Every other path,
                        // including window rows and no selection, disables it below.
                        return;
                    }
                }

                _caller.btnVisualiseConstraints.Enabled = false;
            }
        }
    }
    #endregion
}
