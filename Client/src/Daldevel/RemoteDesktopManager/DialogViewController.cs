/*
 * Cocoa view controllers and views for three dialogs: reviewing offline changes before a sync,
 * showing an HTML diff, and showing one connection log entry. SyncOfflineChangesViewController
 * settles and counts each OfflineChange once, in its constructor, and wraps each one in an
 * OfflineChangeModel inside a SimpleArrayModel that the nib binds to a table. Its buttons set
 * Accept on the selected change or on all changes, then reload the table. Compare builds diff HTML
 * and passes it to Kernel.UIService.ShowCompareView. The selection observer added in AwakeFromNib
 * is removed in Release.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using WebKit;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The summary counters are fixed in the constructor, so accepting or rejecting rows later does
    /// not change the text shown by the parseResult label.
    /// </summary>
    [Register("SyncOfflineChangesViewController")]
    public class SyncOfflineChangesViewController : BaseViewController
    {
        private readonly int _created;
        /// <summary>
        /// Counts only changes whose Accept was still null after the automatic rules. That means an
        /// action other than Add or Delete with no live copy, because a live copy always yields a
        /// true or false decision.
        /// </summary>
        private readonly int _conflicts;
        private readonly List<OfflineChange> _changes;
        private readonly int _deleted;
        private readonly int _modified;
        private bool _canCompare;
        private bool _showGoOffline;
        /// <summary>
        /// Holds one OfflineChangeModel per change. The nib reaches it through the
        /// connectionSyncModelList key, and the selection observer watches it.
        /// </summary>
        private readonly SimpleArrayModel _connectionSyncModelList = new SimpleArrayModel();
        /// <summary>
        /// A label created in code, not in the nib. It reaches the dialog through
        /// AdditionalDialogControls and gets its text by binding to parseResult in AwakeFromNib.
        /// </summary>
        private readonly NSTextField _parseResult = new NSTextField();
        public SyncOfflineChangesViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public SyncOfflineChangesViewController(NSCoder coder) : base(coder)
        { }

        /// <summary>
        /// Example: Add, Update with identical live XML, and Update with no live copy and a null
        /// Accept give created 1, modified 2 and conflicts 1, and all three start accepted.
        /// </summary>
        public SyncOfflineChangesViewController(List<OfflineChange> changes) : base("SyncOfflineChangesView", NSBundle.MainBundle)
        {
            _changes = changes;

            foreach (var change in _changes)
            {
                if (change.Offline.OfflineAction == OfflineAction.Add)
                {
                    change.Accept = true;
                }
                else if (change.Live != null)
                {
                    // A live copy is accepted only when its XML matches the offline XML exactly.
                    // Differing XML sets false, so it counts as rejected rather than as a
                    // conflict.
                    change.Accept = change.LiveXml == change.OfflineXml;
                }
                else if (change.Offline.OfflineAction == OfflineAction.Delete)
                {
                    change.Accept = true;
                }

                // Conflicts must be counted before the default below fills in Accept, or none
                // would ever be seen.
                if (change.Accept == null)
                {
                    _conflicts++;
                }

                switch (change.Offline.OfflineAction)
                {
                    case OfflineAction.Add:
                        _created++;
                        break;
                    case OfflineAction.Update:
                        _modified++;
                        break;
                    case OfflineAction.Delete:
                        _deleted++;
                        break;
                }

                // Undecided changes default to accepted, so a counted conflict still starts as
                // accepted in the list.
                if (change.Accept == null)
                {
                    change.Accept = true;
                }

                var model = new OfflineChangeModel(change);

                var id = ConnectionSyncModelList.InsertObject(model);
            }
        }

        /// <summary>
        /// The setter brackets the change with KVO notifications so bindings on canCompare see the
        /// new value. Assigning _canCompare directly would leave them stale.
        /// </summary>
        [Export("canCompare")]
        public bool CanCompare
        {
            get { return _canCompare; }
            set
            {
                WillChangeValue("canCompare");
                _canCompare = value;
                DidChangeValue("canCompare");
            }
        }

        [Export("connectionSyncModelList")]
        public SimpleArrayModel ConnectionSyncModelList => _connectionSyncModelList;

        /// <summary>
        /// The value is computed on each read and no KVO notification is raised for it. A bound
        /// control shows the counts as they are when the binding reads them. Argument order follows
        /// the resource: conflicts, created, modified, deleted.
        /// </summary>
        [Export("parseResult")]
        public string ParseResult
            => string.Format(MsgResources.ConflictXAddXEditXDeleteX, _conflicts, _created, _modified, _deleted);

        /// <summary>
        /// A plain setter with no KVO. It is read only in AwakeFromNib, so it has to be set before
        /// the view loads.
        /// </summary>
        [Export("showGoOffline")]
        public bool ShowGoOffline
        {
            get { return _showGoOffline; }
            set { _showGoOffline = value; }
        }

        public SyncOfflineChangesView View => (SyncOfflineChangesView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonSyncOfflineLarge;
            hvHeaderView.Title = UIResources.FrmSyncOfflineChanges_WizardTitle;

            _parseResult.Editable = false;
            _parseResult.Selectable = false;
            _parseResult.DrawsBackground = false;
            _parseResult.Bordered = false;
            // Binds the label's value to this controller's parseResult key with no binding
            // options.
            _parseResult.Bind(Extensions.ToNSString("value"), this, "self.parseResult", ObjectHelper.NSDictionaryEmpty);

            tvList.AllowsMultipleSelection = false;

            // Sorts rows by offline name, then by live name, both ascending.
            acList.SortDescriptors = new NSSortDescriptor[]
            {
                new NSSortDescriptor("OfflineName", true),
                new NSSortDescriptor("LiveName", true),
            };

            if (DialogHost != null)
            {
                // The Cancel button stays visible and its title follows ShowGoOffline, which must
                // be set before the view loads to have any effect.
                DialogHost.CancelButton.Hidden = false;
                DialogHost.CancelButton.Title = ShowGoOffline ? UIResources.butGoOffline : UIResources.butCancel;
            }

            // The observer only fires on later selection changes, so CanCompare is also computed
            // here for the initial selection. Release removes this registration.
            ConnectionSyncModelList.AddObserver(this, "selection", NSKeyValueObservingOptions.New, IntPtr.Zero);
            var selModel = ConnectionSyncModelList.SelectedObject as OfflineChangeModel;
            // Compare needs a live copy to diff against, and an Add has none to compare.
            CanCompare = selModel != null && selModel.LiveExists && (selModel.OfflineAction != OfflineAction.Add);
        }

        [Action("butAccept_Click:")]
        private void btnAccept_Click(NSObject sender)
        {
            var model = ConnectionSyncModelList.SelectedObject as OfflineChangeModel;

            if (model == null)
            {
                return;
            }

            // Only the selected model is changed. The table reload makes the row show the new
            // flag.
            model.Accept = true;

            tvList.ReloadData();
        }

        [Action("butAcceptAll_Click:")]
        private void btnAcceptAll_Click(NSObject sender)
        {
            // Sets Accept on the underlying OfflineChange objects rather than on the models, then
            // reloads the table so every row is redrawn.
            foreach (OfflineChange change in _changes)
            {
                change.Accept = true;
            }

            tvList.ReloadData();
        }

        [Action("butCompare_Click:")]
        private void btnCompare_Click(NSObject sender)
        {
            var model = ConnectionSyncModelList.SelectedObject as OfflineChangeModel;

            if (model == null)
            {
                return;
            }

            string xmlOfflineCur = model.OfflineXml;
            string xmlLiveOrig = model.LiveXml;

            // When the offline and live XML are identical, the model's OriginalXml is used instead
            // on the live side, so the two identical texts are not diffed against each other.
            if (xmlOfflineCur == xmlLiveOrig)
            {
                xmlLiveOrig = model.OriginalXml;
            }

            string nameOfflineCur = model.OfflineName;
            // When a time is present, the header becomes three CRLF-separated lines: the name, the
            // formatted time, and the offline label in parentheses.
            if (model.OfflineUpdateTime != null)
                nameOfflineCur = String.Format("{0}\r\n{1}\r\n({2})", nameOfflineCur,
                    model.OfflineUpdateTime.Value.ToString(FormatManager.GetDateTimeFormat(false, false)),
                    UIResources.lblOffline);

            string nameLiveOrig = model.LiveName;
            if (model.LiveUpdateTime != null)
                nameLiveOrig = String.Format("{0}\r\n{1}\r\n({2})", nameLiveOrig,
                    model.LiveUpdateTime.Value.ToString(FormatManager.GetDateTimeFormat(false, false)),
                    UIResources.lblLive);

            // The live side comes first and the offline side second. The HTML template is read
            // from the manifest text "diff.html".
            var html = DiffPlexHelper.GenerateDiffHtml(nameLiveOrig, xmlLiveOrig, nameOfflineCur, xmlOfflineCur, ManifestManager.GetText("diff.html"));

            // The result of the compare view is not used here.
            var res = Kernel.UIService.ShowCompareView(html);
        }

        [Action("butReject_Click:")]
        private void btnReject_Click(NSObject sender)
        {
            var model = ConnectionSyncModelList.SelectedObject as OfflineChangeModel;
            if (model == null)
            {
                return;
            }

            model.Accept = false;

            tvList.ReloadData();
        }

        [Action("butRejectAll_Click:")]
        private void btnRejectAll_Click(NSObject sender)
        {
            foreach (OfflineChange change in _changes)
            {
                change.Accept = false;
            }

            tvList.ReloadData();
        }

        /// <summary>
        /// Only selection changes on the change list recompute CanCompare, using the same rule as
        /// AwakeFromNib. Any other notification is passed to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "selection")
            {
                if (ofObject == ConnectionSyncModelList)
                {
                    var m = ConnectionSyncModelList.SelectedObject as OfflineChangeModel;
                    CanCompare = (m != null) && m.LiveExists && (m.OfflineAction != OfflineAction.Add);
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // The observer is removed only when the base release succeeds. When it does not, the
            // method returns false and the observer stays registered.
            if (!base.Release()) return false;
            ConnectionSyncModelList.RemoveObserver(this, "selection", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Returns a new array on each call, holding only the summary label.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[]
        {
            _parseResult
        };

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        [Outlet]
        private NSArrayController acList { get; set; }

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        [Outlet]
        private NSTableView tvList { get; set; }

    }

    /// <summary>
    /// View class registered under the name the CompareView nib uses.
    /// </summary>
    [Register("CompareView")]
    public class CompareView : BaseView
    {
        public CompareView (IntPtr handle) : base (handle)
        { }

        [Export("initWithCoder:")]
        public CompareView(NSCoder coder) : base(coder)
        { }
    }

    /// <summary>
    /// Shows caller-supplied HTML in a web view, with a header title that defaults to the compare
    /// wizard title.
    /// </summary>
    [Register("CompareViewController")]
    public class CompareViewController : BaseViewController
    {
        private string _html;
        private readonly string _title = UIResources.FrmCompare_WizardTitle;
        public CompareViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public CompareViewController(NSCoder coder) : base(coder)
        { }

        /// <summary>
        /// A null or empty title keeps the default set in the field initializer.
        /// </summary>
        public CompareViewController(string html, string title = null) : base("CompareView", NSBundle.MainBundle)
        {
            Html = html;

            if (!string.IsNullOrEmpty(title))
                _title = title;
        }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // ReSharper disable once MemberCanBePrivate.Global
        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // ReSharper disable once MemberCanBePrivate.Global
        [Outlet]
        private WebView webBrowser { get; set; }

        /// <summary>
        /// KVO notifications let bindings on html follow changes. The web view itself loads the
        /// HTML only once, in AwakeFromNib.
        /// </summary>
        [Export("html")]
        public string Html
        {
            get { return _html; }
            set
            {
                WillChangeValue("html");
                _html = value;
                DidChangeValue("html");
            }
        }

        public CompareView View => (CompareView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonCompareLarge;
            hvHeaderView.Title = _title;
            // The dialog becomes read-only, with a single button titled Close.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            webBrowser.UIGetContextMenuItems = null;
            // Loads the HTML with no base URL, so relative references in it have nothing to
            // resolve against.
            webBrowser.MainFrame.LoadHtmlString(Html, null);
        }
    }

    /// <summary>
    /// Shows one connection log entry through bindings to logRowModel and durationValue.
    /// </summary>
    [Register("ConnectionLogEntryViewController")]

    public class ConnectionLogEntryViewController : BaseViewController
    {               
        private ConnectionLogEntityModel _logRowModel;
        private string _durationValue;
        /// <summary>
        /// Both exported properties have plain setters without KVO. The constructor sets them
        /// before the view loads so bindings read the final values.
        /// </summary>
        [Export("logRowModel")]
        public ConnectionLogEntityModel LogRowModel
        {
            get { return _logRowModel; }
            set { _logRowModel = value; }
        }


        public ConnectionLogEntryViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public ConnectionLogEntryViewController(NSCoder coder) : base(coder)
        { }

        public ConnectionLogEntryViewController(ConnectionLogEntity connectionLogRow) : base("ConnectionLogEntryView", NSBundle.MainBundle)
        {
            LogRowModel = new ConnectionLogEntityModel(connectionLogRow);
            // The duration is filled in only when MessageType is set and is not RecordingCreate.
            // Otherwise DurationValue stays null.
            if (LogRowModel.MessageType != null && LogRowModel.MessageType != ConnectionLogMessage.RecordingCreate.ToString())
                DurationValue = LogRowModel.DurationText;
        }

        public ConnectionLogEntryView View => (ConnectionLogEntryView)base.View;

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // ReSharper disable once MemberCanBePrivate.Global
        [Outlet]
        private HeaderView headerView { get; set; }

        [Export("durationValue")]
        public string DurationValue
        {
            get { return _durationValue; }
            set { _durationValue = value; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmConnectionLogEntry_WizardTitle;
            headerView.Image = ImageResources.RibbonNoteLarge;
        }

        /// <summary>
        /// Only calls the base implementation.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

        }
    }

    /// <summary>
    /// View class registered under the name the ConnectionLogEntryView nib uses.
    /// </summary>
    [Register("ConnectionLogEntryView")]
    public class ConnectionLogEntryView : BaseView
    {
        public ConnectionLogEntryView(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public ConnectionLogEntryView(NSCoder coder) : base(coder)
        { }
    }
}
