/*
 * Reviews offline changes before they are synchronized, letting the user accept or reject each one
 * or all of them, and compare an offline entry with its live copy. The list constructor decides a
 * starting Accept value for each change, tallies conflicts and the add, edit and remove counts,
 * and fills both a DataTable and the array model the table is bound to. Key-value observing on
 * that array model keeps CanCompare in step with the selection. The observer is added in
 * AwakeFromNib and removed in Release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SyncOfflineChangesViewController")]
    public class SyncOfflineChangesViewController : BaseViewController
    {
        /// <summary>
        /// Counts changes with no decision after the automatic rules, meaning conflicts; shown
        /// first in ParseResult.
        /// </summary>
        private int m_parseResult = 0;
        private int m_addedCount = 0;
        private int m_editedCount = 0;
        private int m_removedCount = 0;
        /// <summary>
        /// Set only by the list constructor; the other constructors leave this and m_dataTable
        /// null, and the bulk actions need it.
        /// </summary>
        private readonly List<OfflineChange> m_changes;
        private readonly DataTable m_dataTable;
        /// <summary>
        /// Read-only text shown in the host's button area, bound to parseResult.
        /// </summary>
        private readonly NSTextField m_credentialExtraField = new NSTextField();
        private readonly SimpleArrayModel m_connectionSyncModelArray = new SimpleArrayModel();
        private bool m_canCompare = false;
        private bool m_showGoOffline;
        /// <summary>
        /// Key path used both to add and to remove the observer on the array model, so the two must
        /// match.
        /// </summary>
        private const string ListModel = "listModel";
        #region Constructors

        // Called when created from unmanaged code
        public SyncOfflineChangesViewController(IntPtr handle) : base(handle)
        {
            
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SyncOfflineChangesViewController(NSCoder coder) : base(coder)
        {
        }

        public SyncOfflineChangesViewController(List<OfflineChange> changes) : base("SyncOfflineChangesViewController", NSBundle.MainBundle)
        {
            m_changes = changes;
            
            m_dataTable = new DataTable();
            m_dataTable.Columns.Add(new DataColumn("Change"));
            m_dataTable.Columns.Add(new DataColumn("Status"));
            m_dataTable.Columns.Add(new DataColumn("Action"));
            m_dataTable.Columns.Add(new DataColumn("Name"));
            m_dataTable.Columns.Add(new DataColumn("Group"));
            m_dataTable.Columns.Add(new DataColumn("Host"));
            
            foreach (var change in m_changes)
            {
                // The rules are checked in this order: an Add is always accepted, even when a live
                // entry exists.
                if (change.Offline.OfflineAction == OfflineAction.Add)
                {
                    change.Accept = true;
                }

                else if (change.Live != null)
                {
                    // When a live entry exists, the change is auto-accepted only if live and
                    // offline XML are equal; this branch never leaves Accept null.
                    change.Accept = change.LiveXml == change.OfflineXml;
                }
                
                else if (change.Offline.OfflineAction == OfflineAction.Remove)
                {
                    // A Remove is auto-accepted only when no live entry exists, because a live
                    // entry takes the branch above.
                    change.Accept = true;
                }

                // An Edit without a live entry keeps its previous Accept value; if that is null it
                // is counted as a conflict. For example, one Add, one Edit whose XML differs from
                // live, and one Edit with no live entry and a null decision give one conflict, one
                // add and two edits.
                if (change.Accept == null)
                {
                    m_parseResult++;
                }

                switch (change.Offline.OfflineAction)
                {
                    case OfflineAction.Add: m_addedCount++; break;
                    case OfflineAction.Edit: m_editedCount++; break;
                    case OfflineAction.Remove: m_removedCount++; break;
                }
                
                // After being counted, an undecided change defaults to accepted, so Accept is
                // never null past this point.
                if (change.Accept == null)
                {
                    change.Accept = true;
                }

                // The Status text is fixed here; later accept or reject actions change Accept but
                // not this string.
                var str = UIResources.Decision_Reject;

                if (change.Accept == true)
                {
                    str = UIResources.Decision_Accept;
                }
                
                m_dataTable.Rows.Add(change, str, change.Offline.OfflineAction.ToString(), change.Offline.Name, change.Offline.Group, change.Offline.Host);

                var connectionSyncModel = new Client.Scaffolds.OfflineChangeModel(change);

                // Each change is wrapped in a model and added to the array that the table and
                // CanCompare observe.
                ConnectionSyncModelList.InsertObject(connectionSyncModel);
            }
        }

        #endregion

        #region NSObject Lifecycle

        #endregion

        #region Outlets
        [Outlet]
        NSArrayController acList { get; set; }

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        [Outlet]
        AppKit.NSTableView tvList { get; set; }
        #endregion Outlets
        #region Public Properties
        /// <summary>
        /// Puts the conflict and count summary into the host's button area.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { m_credentialExtraField };

        [Export("canCompare")]
        public bool CanCompare
        {
            get
            {
                return m_canCompare;
            }
            set
            {
                // The manual change notifications let bindings on canCompare, such as the Compare
                // button, update.
                this.WillChangeValue("canCompare");
                this.m_canCompare = value;
                this.DidChangeValue("canCompare");
            }
        }

        public new SyncOfflineChangesView View => (SyncOfflineChangesView)base.View;

        [Export("connectionSyncModelList")]
        public SimpleArrayModel ConnectionSyncModelList => m_connectionSyncModelArray;

        [Export("parseResult")]
        public string ParseResult => string.Format(MsgResources.ConflictXAddXEditXDeleteX, m_parseResult, m_addedCount, m_editedCount, m_removedCount);
        
        [Export("showGoOffline")]
        public bool ShowGoOffline
        {
            // Read once in AwakeFromNib, so it must be set before the view loads to change the
            // cancel button title.
            get { return m_showGoOffline; }
            set { m_showGoOffline = value; }
        }

        #endregion Public Properties

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonSyncOfflineLarge;
            hvHeaderView.Title = UIResources.FrmSyncOfflineChanges_WizardTitle;

            m_credentialExtraField.Editable = false;
            m_credentialExtraField.Selectable = false;
            m_credentialExtraField.DrawsBackground = false;
            m_credentialExtraField.Bordered = false;

            // Bound once the field is configured, so the label shows the summary as soon as it
            // appears.
            m_credentialExtraField.Bind("value".ToNSString(), this, "parseResult", ObjectHelper.NSDictionaryEmpty);

            tvList.AllowsMultipleSelection = false;

            if (DialogHost != null)
            {
                // The cancel button stays visible so the title set below, Go Offline or Cancel,
                // appears.
                DialogHost.CancelButton.Hidden = false;
            }

            if (DialogHost != null)
            {
                // The cancel button is relabelled Go Offline when ShowGoOffline is true, and
                // Cancel otherwise.
                DialogHost.CancelButton.Title = ShowGoOffline ? UIResources.butGoOffline : UIResources.butCancel;
            }

            // Starts watching the array model for selection changes; Release removes this
            // observer.
            this.ConnectionSyncModelList.AddObserver(this, ListModel, NSKeyValueObservingOptions.New, IntPtr.Zero);

            var model = ConnectionSyncModelList.SelectedObject as Client.Scaffolds.OfflineChangeModel;

            // Compare needs a selected model with a live entry that is not an Add, since an Add
            // has nothing live to compare with.
            this.CanCompare = (model != null && model.LiveExists && model.OfflineAction != OfflineAction.Add);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Only this key path on the array model is handled here; every other notification goes
            // to the base class.
            if ((string)keyPath == ListModel)
            {
                if (ofObject == ConnectionSyncModelList)
                {
                    var model = ConnectionSyncModelList.SelectedObject as Client.Scaffolds.OfflineChangeModel;

                    this.CanCompare = model != null && model.LiveExists && model.OfflineAction != OfflineAction.Add;

                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // The observer is removed only when the base release succeeds, so a failed release
            // keeps the observer registered.
            if (!base.Release())
            {
                return false;
            }
            
            this.ConnectionSyncModelList.RemoveObserver(this, ListModel, IntPtr.Zero);

            return true;
        }

        #endregion Override Methods
        #region Actions

        [Action ("butAccept_Click:")]
        private void Confirm(NSObject sender)
        {
            var connectionModel = ConnectionSyncModelList.SelectedObject as Client.Scaffolds.OfflineChangeModel;

            // With no selection, the row actions return without changing anything.
            if (connectionModel == null)
            {
                return;
            }

            connectionModel.Accept = true;
            // Reloads the table so its rows show the new decision.
            tvList.ReloadData();
        }

        [Action ("butAcceptAll_Click:")]
        private void ConfirmAll(NSObject sender)
        {
            // Changes the underlying OfflineChange objects rather than the models, then reloads
            // the table.
            foreach (var offlineChange in m_changes)
            {
                offlineChange.Accept = true;
            }

            tvList.ReloadData();
        }

        [Action ("butCompare_Click:")]
        private void Compare(NSObject sender)
        {
            var connectionModel = ConnectionSyncModelList.SelectedObject as Client.Scaffolds.OfflineChangeModel;

            if (connectionModel == null)
            {
                return;
            }
            
            var baseCaption = connectionModel.OfflineXml;
            var baseText = connectionModel.LiveXml;

            // When the offline and live XML are the same, the original XML is used instead, so the
            // comparison still shows a change.
            if (baseCaption == baseText)
            {
                baseText = connectionModel.OriginalXml;
            }

            string comparedCapion = connectionModel.OfflineName;

            // A caption gets the update time and an Offline or Live label only when a time is
            // present; otherwise it is the bare name.
            if (connectionModel.OfflineUpdateTime != null)
            {
                comparedCapion = string.Format("{0} ({1} - {2})", connectionModel.OfflineName, connectionModel.OfflineUpdateTime.Value.ToString(Daldevel.RemoteDesktopManager.Managers.FormatManager.GetDateTimeFormat(false, false)), UIResources.lblOffline);
            }

            string compareText = connectionModel.LiveName;

            if (connectionModel.LiveUpdateTime != null)
            {
                compareText = string.Format("{0} ({1} - {2})", connectionModel.LiveName, connectionModel.LiveUpdateTime.Value.ToString(Daldevel.RemoteDesktopManager.Managers.FormatManager.GetDateTimeFormat(false, false)), UIResources.lblLive);
            }

            // The live caption, the base XML, the offline caption and the offline XML are passed
            // in that order, along with a header template read from an embedded resource.
            var diff = Business.DiffPlexHelper.GenerateDiffHtml(compareText, baseText, comparedCapion, baseCaption, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Compare_Header.txt"));

            var result = Kernel.UIService.ShowCompareView(diff);
        }

        [Action ("butReject_Click:")]
        private void Cancel(NSObject sender)
        {
            var connectionModel = ConnectionSyncModelList.SelectedObject as Client.Scaffolds.OfflineChangeModel;

            if (connectionModel == null)
            {
                return;
            }

            // Rejects only the selected change, mirroring Confirm.
            connectionModel.Accept = false;
            
            tvList.ReloadData();
        }

        [Action ("butRejectAll_Click:")]
        private void CancelAll(NSObject sender)
        {
            foreach (var offlineChange in m_changes)
            {
                // Rejects every change, the counterpart of ConfirmAll.
                offlineChange.Accept = false;
            }

            tvList.ReloadData();
        }

        #endregion Actions

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and cleared so a repeated call does nothing.
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }
}
