/*
 * Shows a security report for connections that are neither groups nor sealed, leaving out entries
 * with empty passwords unless show-all is on, and lets the user edit the selected entry or open
 * the forbidden-password dialog. GetSessionsData builds the analysis records and counts shared
 * passwords, then RefreshSessionData wraps them in models and assigns SessionDataListModel with
 * KVO notices so the bound array controller and table update. These two steps always run in that
 * order, because RefreshSessionData reads the array GetSessionsData leaves in sessionData. The
 * table delegate fills the quality and MFA columns for each row.
 */
using System;
using System.Diagnostics;
using System.Linq;

using AppKit;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

using Foundation;

using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EntrySecurityAnalyzerReportViewController")]
    public class EntrySecurityAnalyzerReportViewController : BaseViewController
    {
        /// <summary>
        /// Built in code rather than in the nib and handed to the dialog host through
        /// AdditionalDialogControls.
        /// </summary>
        readonly NSButton butEdit = new NSButton();
        readonly NSButton butForbiddenPassword = new NSButton();
        readonly NSButton chkShowAll = new NSButton();
        readonly NSButton chkShowPwned = new NSButton();
        /// <summary>
        /// Last computed analysis, null until GetSessionsData first runs; RefreshSessionData reads
        /// it, so the two calls must stay in this order.
        /// </summary>
        PasswordAnalyzeInfo[] sessionData;
        Client.Scaffolds.PasswordAnalyzeInfoModel[] sessionDataListModel;

        /// <summary>
        /// Backing fields for the two checkboxes, reached through the exported showAll and
        /// showPwned keys.
        /// </summary>
        bool showAll;
        bool showPwned;

        #region Outlets

        [Outlet]
        NSArrayController acSessions { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSTableView tvSessions { get; set; }

        /// <summary>
        /// Each outlet is disposed and then set to null, so a repeated call finds nothing left to
        /// dispose.
        /// </summary>
        void ReleaseDesignerOutlets()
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

        #region UI

        public EntrySecurityAnalyzerReportViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EntrySecurityAnalyzerReportViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the EntrySecurityAnalyzerReportView nib; edit and forbidden-password buttons are
        /// disabled for a read-only data source, and that state is fixed at construction.
        /// </summary>
        public EntrySecurityAnalyzerReportViewController(Managers.ConnectionEngine engine) : base(engine, "EntrySecurityAnalyzerReportView", NSBundle.MainBundle)
        {
            this.butEdit.BezelStyle = NSBezelStyle.Rounded;
            this.butEdit.SetButtonType(NSButtonType.MomentaryPushIn);
            this.butEdit.Title = Properties.UIResources.lblEdit;
            this.butEdit.Activated += (a, b) => this.butEdit_Click();
            this.butEdit.ToolTip = Properties.UIResources.lblEdit;
            this.butEdit.Enabled = !ConnectionManager.DataSource.IsReadOnly;

            this.chkShowAll.BezelStyle = NSBezelStyle.RoundRect;
            this.chkShowAll.SetButtonType(NSButtonType.Switch);
            this.chkShowAll.Title = Properties.UIResources.lblShowAll;

            this.chkShowPwned.BezelStyle = NSBezelStyle.RoundRect;
            this.chkShowPwned.SetButtonType(NSButtonType.Switch);
            this.chkShowPwned.Title = Properties.UIResources.lblShowPwnedPasswordAnalysis;

            this.butForbiddenPassword.BezelStyle = NSBezelStyle.Rounded;
            this.butForbiddenPassword.SetButtonType(NSButtonType.MomentaryPushIn);
            this.butForbiddenPassword.Title = Properties.
                UIResources.lblForbiddenPassword;
            this.butForbiddenPassword.Activated += (a, b) => this.butForbiddenPassword_Click();
            this.butForbiddenPassword.Enabled = !ConnectionManager.DataSource.IsReadOnly;

            // Binding the checkbox value to the showAll key routes each click into the ShowAll
            // setter, so the checkboxes need no Activated handlers.
            this.chkShowAll.Bind(new NSString("value"), this, "showAll", null);
            this.chkShowPwned.Bind(new NSString("value"), this, "showPwned", null);
        }

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new[] { this.butEdit, chkShowAll, chkShowPwned, butForbiddenPassword };

        #endregion

        #region Properties
        /// <summary>
        /// Returns the connection behind the first selected row, or null when the outlet is not
        /// loaded or nothing is selected; with several rows selected, only the first is used.
        /// </summary>
        public Business.Connection CurrentConnection
        {
            get
            {
                if (this.acSessions == null) { return null; }

                if (HasSelection)
                {
                    Client.Scaffolds.PasswordAnalyzeInfoModel passwordAnalyzeInfoModel = (Client.Scaffolds.PasswordAnalyzeInfoModel)this.acSessions.SelectedObjects[0];
                    return passwordAnalyzeInfoModel.PasswordAnalyzeInfo.Connection;
                }

                return null;
            }
        }

        [Export("sessionDataListModel")]
        public Client.Scaffolds.PasswordAnalyzeInfoModel[] SessionDataListModel
        {
            get { return this.sessionDataListModel; }
            set
            {
                // The Will/DidChange pair tells the bound array controller to reload; writing the
                // field directly would leave the table showing old rows.
                WillChangeValue("sessionDataListModel");
                this.sessionDataListModel = value;
                DidChangeValue("sessionDataListModel");
            }
        }

        [Export("showAll")]
        public bool ShowAll
        {
            get { return this.showAll; }
            set
            {
                WillChangeValue("showAll");
                this.showAll = value;
                DidChangeValue("showAll");
                // The field is set first because the empty-password filter in GetSessionsData
                // reads this.showAll.
                GetSessionsData();
                RefreshSessionData();
            }
        }

        [Export("showPwned")]
        public bool ShowPwned
        {
            get { return this.showPwned; }
            set
            {
                WillChangeValue("showPwned");
                this.showPwned = value;
                DidChangeValue("showPwned");
                // Unlike ShowAll, this only hides or shows the pwned column and recomputes
                // nothing; it reads tvSessions, so it is set only once outlets exist.
                NSString columnIdentifier = new NSString("passwordPwnedColumn");
                NSTableColumn column = this.tvSessions.FindTableColumn(columnIdentifier);
                column.Hidden = !this.showPwned;
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            // Going through the property sends KVO notices, so the bound checkbox shows unchecked;
            // its setter also loads the data.
            this.ShowAll = false;
            GetSessionsData();
            RefreshSessionData();

            this.headerView.Title = Properties.UIResources.gbEntrySecurityAnalyzerReport;
            this.headerView.Image = ImageResources.RibbonSecurityLarge;
            // Double-clicking a row behaves like the edit button.
            this.tvSessions.DoubleClick += (a, b) => this.butEdit_Click();
            // The delegate keeps the controller so it can read the array controller's arranged
            // objects per row.
            this.tvSessions.Delegate = new TableViewDelegate(this);

            // Inside a dialog only one button remains, titled Close.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = Properties.UIResources.lblClose;
            }
            TableViewExportHelper.AddTableViewExportMenus(tvSessions.Menu, this.tvSessions);

            // Hides passwordPwnedColumn at start; kept after the outlet setup since the setter
            // uses tvSessions.
            this.ShowPwned = false;
        }

        public EntrySecurityAnalyzerReportView View => (EntrySecurityAnalyzerReportView)base.View;

        #region Private Properties
        /// <summary>
        /// This is true only when the array controller has a selected object, so
        /// CurrentConnection can safely read SelectedObjects[0].
        /// </summary>
        bool HasSelection => this.acSessions.SelectedObjects.Any();
        #endregion

        #region UI Event

        void butEdit_Click()
        {
            // A null connection is passed when nothing is selected; the report and main view are
            // rebuilt only when EditConnection returns true.
            if (Kernel.ActionService.EditConnection(this.CurrentConnection, null))
            {
                ((IConnectionSource)Kernel.UIService.FrmMain).RefreshView(false);
                GetSessionsData();
                RefreshSessionData();
            }
        }

        void butForbiddenPassword_Click()
        {
            // -1 marks that no row was selected before the dialog opened.
            nint selectionIndex = -1;

            if (HasSelection)
            {
                // Captured before the dialog because rebuilding the data replaces the array the
                // controller holds.
                selectionIndex = tvSessions.SelectedRow;
            }

            using ForbiddenPasswordViewController form = new ForbiddenPasswordViewController(this.Engine);

            if (form.RunSheetForController() == System.Windows.Forms.DialogResult.OK)
            {
                GetSessionsData();
                RefreshSessionData();
            }

            // Selection is restored by row position, so it lands on whatever model now sits at
            // that index.
            if (selectionIndex >= 0)
            {
                this.acSessions.SelectionIndex = (nuint)selectionIndex;
            }
            else
            {
                // An empty index set clears the selection.
                this.acSessions.SelectionIndexes = new NSIndexSet();
            }
        }

        #endregion

        void GetSessionsData()
        {
            // A new evaluator is built per call, using the data source's configured strength
            // method.
            var passwordStrengthMethod = ConnectionManager.DataSourceSettings.PasswordStrengthMethod;
            IBusinessPasswordEvaluator passwordEvaluator = new BusinessPasswordEvaluator(Engine, passwordStrengthMethod);

            // Groups and sealed entries are dropped; entries with empty passwords stay only when
            // showAll is true.
            this.sessionData = ConnectionManager.Connections.Where(c => c.ConnectionType != ConnectionType.Group && c.SealState != SealState.Sealed)
                                .Select(c => new Business.PasswordAnalyzeInfo(c, c.GetNameFormatted(this.Engine), passwordEvaluator)).Where(pa => !pa.IsPasswordEmpty || this.showAll).ToArray();

            // The list holds the same objects as sessionData, so occurrences set through it show
            // on the array's records.
            System.Collections.Generic.List<Business.PasswordAnalyzeInfo> tempSessions = new System.Collections.Generic.List<Business.PasswordAnalyzeInfo>();
            tempSessions.AddRange(this.sessionData);
            // Non-empty passwords are grouped by the hash code of their plain string; for example
            // A and B sharing one password and C another give two keys with counts 2 and 1.
            System.Collections.Generic.Dictionary<int, int> passOccurance = tempSessions.Where(c => !StringUtils.IsNullOrEmpty(c.Password)).GroupBy(g => g.Password.FromSecureString().GetHashCode()).ToDictionary(g => g.Key, h => h.Count());
            // Every record receives the whole dictionary and looks up its own count.
            tempSessions.ForEach(c => c.SetOccurance(passOccurance));
        }

        void RefreshSessionData()
        {
            // Each refresh builds new models, replacing all rows in the bound array controller.
            this.SessionDataListModel = this.sessionData.Select(x => new Client.Scaffolds.PasswordAnalyzeInfoModel(this.Engine, x)).ToArray();
        }

        class TableViewDelegate : NSTableViewDelegate
        {
            readonly EntrySecurityAnalyzerReportViewController host;

            public TableViewDelegate(EntrySecurityAnalyzerReportViewController host)
            {
                this.host = host;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                if (this.host == null) { return null; }

                // MakeView returns a cell view registered under the column's identifier.
                NSView view = tableView.MakeView(tableColumn.Identifier, this);

                // The strength indicator is bound to the model's passwordStrengthValue; a row with
                // an empty password, or a cell whose first subview is not a PasswordQualityView,
                // gets null and stays blank.
                if (tableColumn.Identifier == "passwordQualityColumn")
                {
                    if (view != null && !ArrayUtils.IsNullOrEmpty(view.Subviews))
                    {
                        PasswordQualityView qualityView = view.Subviews[0] as PasswordQualityView;
                        // row indexes ArrangedObjects, the controller's sorted order that the
                        // table displays.
                        if (qualityView != null && !((Client.Scaffolds.PasswordAnalyzeInfoModel)this.host.acSessions.ArrangedObjects()[row]).IsPasswordEmpty)
                        {
                            qualityView.Bind(new NSString("strength"), this.host.acSessions.ArrangedObjects()[row], "passwordStrengthValue", ObjectHelper.NSDictionaryEmpty);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                if (tableColumn.Identifier == "mfaConfiguredColumn")
                {
                    if (!ArrayUtils.IsNullOrEmpty(view.Subviews))
                    {
                        Client.Scaffolds.PasswordAnalyzeInfoModel model = this.host.acSessions.ArrangedObjects()[row] as Client.Scaffolds.PasswordAnalyzeInfoModel;
                        if (model != null)
                        {
                            NSTextField label = view.Subviews.FirstOrDefault() as NSTextField;
                            if (label != null)
                            {
                                // Configured shows a green label, NotConfigured a red one, and any
                                // other value hides the label.
                                switch (model.MfaSupport)
                                {
                                    case MfaSupport.Configured:
                                        label.StringValue = Properties.UIResources.lblConfigured;
                                        label.BackgroundColor = (NSColor)ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Green);
                                        label.Hidden = false;
                                        break;
                                    case MfaSupport.NotConfigured:
                                        label.StringValue = Properties.UIResources.lblNotConfigured;
                                        label.BackgroundColor = (NSColor)ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Red);
                                        label.Hidden = false;
                                        break;
                                    default:
                                        label.Hidden = true;
                                        break;
                                }
                            }
                        }
                    }
                }

                // Cells of other columns are returned as MakeView created them.
                return view;
            }
        }
    }
}
