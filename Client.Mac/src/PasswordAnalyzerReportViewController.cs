/*
 * Shows a password analysis report with one table row for each connection that is not a group.
 * UpdatePasswordAnalyzerGrid analyses the connections into a cached array, and RefreshDataModel
 * wraps each entry in a model and publishes the result through the KVO-notifying
 * SessionDataListModel property, so the two must run in that order. Two bound switches change the
 * report: showAll rebuilds both arrays, and showPwned shows or hides the PwnedCount column. The
 * edit and forbidden-password buttons open dialogs and rebuild the data when they succeed, and a
 * nested table delegate binds the password-quality cell of each row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Client.Interfaces;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PasswordAnalyzerReportViewController")]
    public class PasswordAnalyzerReportViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Cached analyses written by UpdatePasswordAnalyzerGrid and read by RefreshDataModel,
        /// which calls Select on it, so it must be filled before the first refresh.
        /// </summary>
        private PasswordAnalyzeInfo[] __myCopyOfAllConnectionsPasswordAnalyze;
        /// <summary>
        /// Backing field for SessionDataListModel; assign through the property so the Will/Did
        /// change notifications fire.
        /// </summary>
        private PasswordAnalyzeInfoModel[] __mysessionDataListModel;
        /// <summary>
        /// Filter flag read inside UpdatePasswordAnalyzerGrid: when false, connections whose
        /// password is empty are left out of the report.
        /// </summary>
        private bool __myshowAll;
        /// <summary>
        /// Backing field for ShowPwned; its setter shows or hides the PwnedCount column based on
        /// this value.
        /// </summary>
        private bool __myshowPwned;
        /// <summary>
        /// These buttons are built in code rather than taken from the nib, and
        /// AdditionalDialogControls hands them to the dialog host.
        /// </summary>
        private readonly NSButton btnEdit = new NSButton();
        private readonly NSButton btnForbiddenPass = new NSButton();
        private readonly NSButton btnShowAll = new NSButton();
        private readonly NSButton btnShowCompromise = new NSButton();
        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public PasswordAnalyzerReportViewController (IntPtr handle) : base (handle)
        {
            // Note: this .ctor is called when the object is constructed from a nib-file
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public PasswordAnalyzerReportViewController (NSCoder coder) : base (coder)
        {
            // Note: this .ctor is called when the object is constructed from a nib-file
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordAnalyzerReportViewController"/> class.
        /// </summary>
        public PasswordAnalyzerReportViewController() : base("PasswordAnalyzerReportViewController", NSBundle.MainBundle)
        {
            this.btnEdit.BezelStyle = NSBezelStyle.Rounded;
            this.btnEdit.SetButtonType(NSButtonType.MomentaryPushIn);
            this.btnEdit.Title = UIResources.butEdit;
            // The Edit button and a double-click on the table both run New, so both edit the same
            // current connection.
            this.btnEdit.Activated += (sender, e) => this.New();
            this.btnEdit.ToolTip = UIResources.lblEdit;

            this.btnShowAll.BezelStyle = NSBezelStyle.RoundRect;
            // Switch makes the button a check box, whose value is bound to showAll at the end of
            // this constructor.
            this.btnShowAll.SetButtonType(NSButtonType.Switch);
            this.btnShowAll.Title = UIResources.cbShowAll;
            this.btnShowAll.ToolTip = UIResources.cbShowAll_ToolTip;

            this.btnShowCompromise.BezelStyle = NSBezelStyle.RoundRect;
            this.btnShowCompromise.SetButtonType(NSButtonType.Switch);
            this.btnShowCompromise.Title = UIResources.lblShowPwnedPasswordAnalysis;

            this.btnForbiddenPass.BezelStyle = NSBezelStyle.Rounded;
            this.btnForbiddenPass.SetButtonType(NSButtonType.MomentaryPushIn);
            this.btnForbiddenPass.Title = UIResources.butForbiddenPassword;
            // Opens the forbidden-password sheet, then rebuilds the report if the sheet returns
            // OK.
            this.btnForbiddenPass.Activated += (sender, e) => this.NewForbiddenPass();

            // Both switches bind "value" to their own flag, so ticking a switch turns showAll or
            // showPwned on.
            this.btnShowAll.Bind("value".ToNSString(), this, "showAll", null);
            this.btnShowCompromise.Bind("value".ToNSString(), this, "showPwned", null);
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acSessions { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTableView tvSessions { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null, so later null checks such as the one in
        /// CurrentConnection treat it as gone.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.acSessions != null)
            {
                this.acSessions.Dispose();
                this.acSessions = null;
            }

            if (this.tvSessions != null)
            {
                this.tvSessions.Dispose();
                this.tvSessions = null;
            }
        }

        #endregion

        #region Base Overrides

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // The host receives a new array on every read, ordered edit, show all, show
            // compromised, forbidden password.
            get { return new NSButton[] {this.btnEdit, this.btnShowAll, this.btnShowCompromise, this.btnForbiddenPass}; }
        }

        /// <summary>
        /// Awakes from nib.
        /// </summary>
        public override void AwakeFromNib()
        {
            // Assigning the property runs its setter, which already rebuilds the cache and the
            // model, so both exist before the calls below.
            this.ShowAll = false;

            UpdatePasswordAnalyzerGrid();

            this.RefreshDataModel();

            this.headerView.Title = UIResources.FrmPasswordAnalyzerReport_WizardTitle;
            this.headerView.Image = ImageResources.RibbonPasswordAnalyserLarge;
            this.tvSessions.DoubleClick += (sender, e) =>
            {
                this.New();
            };
            // The delegate keeps this controller so it can read the row objects from acSessions.
            this.tvSessions.Delegate = new PasswordAnalyzerTableViewDelegate(this);

            // DialogHost is null when the view is not shown in a dialog; in a dialog only a Close
            // button remains.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butClose;
            }

            TableViewExportHelper.AddTableViewExportMenus(this.tvSessions.Menu, this.tvSessions);
            // Set after tvSessions is wired up, because the setter looks up a column of
            // tvSessions; this starts with the pwned column hidden.
            this.ShowPwned = false;
        }

        #endregion


        #region Methods

        private void New()
        {
            // Rebuilds only when EditConnection returns true. CurrentConnection is null when no
            // row is selected or clicked.
            if (Kernel.ActionService.EditConnection(CurrentConnection))
            {
                (Kernel.UIService.FrmMain as IConnectionSource)
                    .RefreshView(); // This is a bit brutal, but the goal is to refresh everything at once, nothing more elegant found yet.

                this.UpdatePasswordAnalyzerGrid();
                this.RefreshDataModel();
            }
        }

        private void NewForbiddenPass()
        {
            // -1 means there is no row to restore after the sheet closes.
            nint selectedRow = -1;
            if (this.tableViewSelectRow)
            {
                // The index is captured before the dialog because rebuilding the model replaces
                // the arranged objects.
                selectedRow = this.tvSessions.SelectedRow;
            }

            // The using block disposes the sheet controller once the sheet has returned.
            using (var host = new ForbiddenPasswordViewController())
            {
                if (DialogHelper.RunSheetForController(host) == System.Windows.Forms.DialogResult.OK)
                {
                    this.UpdatePasswordAnalyzerGrid();
                    this.RefreshDataModel();
                }
            }

            // Selection is restored by position, not by connection, so the same index is selected
            // after the rebuild.
            if (selectedRow >= 0)
            {
                acSessions.SelectionIndex = (nuint)selectedRow;
                return;
            }

            // An empty index set clears the selection when no row was chosen before.
            acSessions.SelectionIndexes = new NSIndexSet();
        }

        private void UpdatePasswordAnalyzerGrid()
        {
            // If any link of the null-conditional chain is null the result is null, and the next
            // line then falls back to Zxcvbn.
            PasswordStrengthCalculator? calculator = Managers.ConnectionManager.DataSource?.GetDataSourceSettings()?.PasswordStrengthMethod;
            var strengthCalculator = calculator ?? PasswordStrengthCalculator.Zxcvbn;
            
            // For example, with showAll false a non-group connection with an empty password is
            // dropped, while with showAll true it is kept; group connections are always excluded.
            this.__myCopyOfAllConnectionsPasswordAnalyze = Kernel.ConnectionService.Connections
                .Where(cnx => cnx.ConnectionType != ConnectionType.Group)
                .Select(cnx => new PasswordAnalyzeInfo(cnx, null, BusinessPasswordEvaluator.Instance(strengthCalculator)))
                .Where(passwordInfo => !passwordInfo.IsPasswordEmpty || this.__myshowAll)
                .ToArray();
        }

        private void RefreshDataModel()
        {
            // New model objects are created on each call, and the property setter notifies the
            // bound array controller.
            this.SessionDataListModel =  this.__myCopyOfAllConnectionsPasswordAnalyze
                .Select(passwordInfo => new PasswordAnalyzeInfoModel(passwordInfo))
                .ToArray();
        }
        #endregion

        public Connection CurrentConnection
        {
            get
            {
                // The outlet is null before the nib loads or after ReleaseDesignerOutlets, so null
                // is returned then.
                if (this.acSessions == null)
                {
                    return null;
                }

                // When this is true and nothing is selected, ClickedRow is at least 0, so indexing
                // ArrangedObjects with it stays in range.
                if (this.tableViewSelectRow)
                {
                    // Takes the first selected object, or the clicked row when nothing is
                    // selected.
                    var selected = this.acSessions.SelectedObjects.Any()
                        ? this.acSessions.SelectedObjects[0]
                        : this.acSessions.ArrangedObjects()[(long)this.tvSessions.ClickedRow];
                    // The cast holds because RefreshDataModel fills the model only with
                    // PasswordAnalyzeInfoModel objects.
                    return ((PasswordAnalyzeInfoModel)selected).PasswordAnalyzeInfo.Connection;
                }
                
                return null;
            }
        }

        #region Properties

        /// <summary>
        /// ClickedRow is -1 when no row was clicked, so this is true for either a click or a
        /// non-empty selection.
        /// </summary>
        private bool tableViewSelectRow => this.tvSessions.ClickedRow > -1 || this.acSessions.SelectedObjects.Any();

        [Export("sessionDataListModel")]
        public PasswordAnalyzeInfoModel[] SessionDataListModel
        {
            get { return this.__mysessionDataListModel; }
            set
            {
                // Bracketing the write with Will/Did change notifications lets the bindings see
                // the new array.
                this.WillChangeValue("sessionDataListModel");
                this.__mysessionDataListModel = value;
                this.DidChangeValue("sessionDataListModel");
            }
        }

        [Export("showAll")]
        public bool ShowAll
        {
            get { return this.__myshowAll; }
            set
            {
                this.WillChangeValue("showAll");
                this.__myshowAll = value;
                this.DidChangeValue("showAll");
                // The flag is stored before the rebuild because the filter in
                // UpdatePasswordAnalyzerGrid reads __myshowAll.
                this.UpdatePasswordAnalyzerGrid();
                this.RefreshDataModel();

            }
        }
        [Export("showPwned")]
        public bool ShowPwned
        {
            get { return this.__myshowPwned; }
            set
            {
                this.WillChangeValue("showPwned");
                this.__myshowPwned = value;
                this.DidChangeValue("showPwned");
               
                var passwordColumn = new NSString("PwnedCount");
                // When showPwned is false the PwnedCount column is hidden, and when it is true the
                // column is shown.
                this.tvSessions.FindTableColumn(passwordColumn).Hidden = !this.__myshowPwned;
            }
        }

		#endregion

		#region View
		public new PasswordAnalyzerReportView View
		{
			get { return (PasswordAnalyzerReportView)base.View; }
		}
		#endregion

        /// <summary>
        /// Supplies the table's cell views and adds a binding for the password-quality column.
        /// </summary>
        private class PasswordAnalyzerTableViewDelegate : NSTableViewDelegate
        {
            readonly PasswordAnalyzerReportViewController controller;

            public PasswordAnalyzerTableViewDelegate(PasswordAnalyzerReportViewController controller)
            {
                this.controller = controller;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                if (this.controller == null)
                {
                    return null;
                }

                // MakeView reuses a cell view registered under the column identifier and may
                // return null.
                NSView view = tableView.MakeView(tableColumn.Identifier, this);

                if (tableColumn.Identifier == "kPasswordQuality" && view != null)
                {
                    if (!ArrayUtils.IsNullOrEmpty(view.Subviews))
                    {
                        var passwordQualityView = view.Subviews[0] as PasswordQualityView;
                        if (passwordQualityView != null)
                        {
                            // The row number indexes ArrangedObjects, so it matches the order the
                            // array controller presents to the table.
                            var password = (PasswordAnalyzeInfoModel)this.controller.acSessions.ArrangedObjects()[(long)row];
                            if (!password.IsPasswordEmpty)
                            {
                                // Binds the view's QualityScoreString to the row model's
                                // QualityLabel, so label changes reach the cell.
                                passwordQualityView.Bind(
                                    new NSString("QualityScoreString"),
                                    this.controller.acSessions.ArrangedObjects()[(long) row],
                                    "QualityLabel",
                                    ObjectHelper.NSDictionaryEmpty);
                                return view;
                            }
                        }

                        // Rows with an empty password, or whose first subview is not a
                        // PasswordQualityView, get no cell. A view with no subviews falls through
                        // and is returned unchanged.
                        return null;
                    }
                }

                return view;
            }
        }
	}
}
