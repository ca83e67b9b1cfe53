/*
 * Builds the tab that overrides a connection's custom fields: five values with editable titles,
 * three of which can switch between a plain text row and a password row, plus a button that edits
 * a list of extra custom field entities. LoadView builds the grid, takes the entity array and
 * count text, registers observers, and then calls SetModel to copy model values into KVO-backed
 * properties that the controls bind to. Values stay in this controller until OnBeforeOKClick
 * writes them back. Titles and sensitivity checkboxes bind straight to the model and change it as
 * they are edited. Most editing controls are enabled or editable only while overrideCustomFields
 * is true.
 */
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using AppKit;
using ObjCRuntime;

namespace Client
{
    public class ConnectionOverrideCustomFieldsTabViewController : BaseOverrideController
    {
        #region Fields
        /// <summary>
        /// Working copy of the extra custom field entities. It starts empty, takes the model's
        /// array in LoadView, is replaced when the "more" dialog returns OK, and is written back to
        /// the model only in OnBeforeOKClick.
        /// </summary>
        private CustomFieldEntity[] customFieldEntities = Array.Empty<CustomFieldEntity>();
        /// <summary>
        /// Backing stores for the five displayed values, filled by SetModel. For fields 1 to 3, the
        /// text control and the password control bind to the same key, so a value survives
        /// switching between the two rows.
        /// </summary>
        private string customField1Value;
        private string customField2Value;
        private string customField3Value;
        private string customField4Value;
        private string customField5Value;
        /// <summary>
        /// Text already formatted for the count label, not a number.
        /// </summary>
        private string moreCustomFieldsCount;
        /// <summary>
        /// Mirrors the model's override flag until OK is clicked. It drives every enabled/editable
        /// binding and the password toggle buttons.
        /// </summary>
        private bool overrideCustomFields;
        /// <summary>
        /// Password cells are kept so SetControlState can change their toggle buttons after the
        /// grid is built.
        /// </summary>
        private UIPasswordViewCell pvCustom1;
        private UIPasswordViewCell pvCustom2;
        private UIPasswordViewCell pvCustom3;
        /// <summary>
        /// Row pairs whose visibility SetControlState flips. For each of fields 1 to 3, exactly one
        /// of pvRowN and txtRowN is visible at a time.
        /// </summary>
        private UIRow pvRow1;
        private UIRow pvRow2;
        private UIRow pvRow3;
        private UIRow txtRow1;
        private UIRow txtRow2;
        private UIRow txtRow3;
        #endregion

        #region Constructors
        public ConnectionOverrideCustomFieldsTabViewController(NativeHandle handle) : base(handle) { }

        /// <summary>
        /// Selector used when the controller is created from an archived interface.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionOverrideCustomFieldsTabViewController(NSCoder coder) : base(coder) { }

        public ConnectionOverrideCustomFieldsTabViewController(ConnectionEngine engine) : base(engine) { }
        #endregion

        #region Properties

        /// <summary>
        /// Each setter wraps the assignment in WillChangeValue/DidChangeValue so bindings and
        /// observers on the exported key see programmatic changes, such as those SetModel makes.
        /// The exported name must match the key strings passed to Bind.
        /// </summary>
        [Export("customField1Value")]
        public string CustomField1Value
        {
            get => this.customField1Value;
            set
            {
                this.WillChangeValue("customField1Value");
                this.customField1Value = value;
                this.DidChangeValue("customField1Value");
            }
        }

        [Export("customField2Value")]
        public string CustomField2Value
        {
            get => this.customField2Value;
            set
            {
                this.WillChangeValue("customField2Value");
                this.customField2Value = value;
                this.DidChangeValue("customField2Value");
            }
        }

        [Export("customField3Value")]
        public string CustomField3Value
        {
            get => this.customField3Value;
            set
            {
                this.WillChangeValue("customField3Value");
                this.customField3Value = value;
                this.DidChangeValue("customField3Value");
            }
        }

        [Export("customField4Value")]
        public string CustomField4Value
        {
            get => this.customField4Value;
            set
            {
                this.WillChangeValue("customField4Value");
                this.customField4Value = value;
                this.DidChangeValue("customField4Value");
            }
        }

        [Export("customField5Value")]
        public string CustomField5Value
        {
            get => this.customField5Value;
            set
            {
                this.WillChangeValue("customField5Value");
                this.customField5Value = value;
                this.DidChangeValue("customField5Value");
            }
        }

        /// <summary>
        /// Private in C# but exported, so the count label's binding can still read it through KVO.
        /// </summary>
        [Export("moreCustomFieldsCount")]
        private string MoreCustomFieldsCount
        {
            get => this.moreCustomFieldsCount;
            set
            {
                this.WillChangeValue("moreCustomFieldsCount");
                this.moreCustomFieldsCount = value;
                this.DidChangeValue("moreCustomFieldsCount");
            }
        }

        /// <summary>
        /// Assignments fire KVO, and the observer registered in LoadView turns each change into a
        /// SetControlState call.
        /// </summary>
        [Export("overrideCustomFields")]
        private bool OverrideCustomFields
        {
            get => this.overrideCustomFields;
            set
            {
                this.WillChangeValue("overrideCustomFields");
                this.overrideCustomFields = value;
                this.DidChangeValue("overrideCustomFields");
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Order matters here. The grid must exist before the observers are registered, because the
        /// Initial option calls SetControlState at once and that method uses the row and password
        /// cell fields. SetModel runs last, and its flag assignment triggers SetControlState again.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            // UIGrid
            UIGrid uigrid = this.BuildUIGrid();
            uigrid.EmbedUnder(this.View);
            // The view takes the grid's minimum size, so its height grows with the rows created in
            // BuildUIGrid.
            this.View.SetFrameSize(uigrid.GetMinimumSize(false, false));

            // CustomFields
            customFieldEntities = ConnectionOverrideModel.BaseConnectionOverride.CustomFieldEntities;
            // For example, with 3 entities the resource string is formatted with 3. It is
            // formatted again after each OK from the "more" dialog.
            MoreCustomFieldsCount = string.Format(UIResources.lblXMoreCustomFields, customFieldEntities.Length);

            // NSKeyValueObservingOptions.Initial makes each registration run SetControlState
            // immediately. Later toggles of a sensitivity checkbox change the model's hidden flag
            // and swap that field between its text and password rows.
            this.ObservingHandler.StartObserving(this, "self.connectionOverrideModel.customField1Hidden", NSKeyValueObservingOptions.Initial, SetControlState);
            this.ObservingHandler.StartObserving(this, "self.connectionOverrideModel.customField2Hidden", NSKeyValueObservingOptions.Initial, SetControlState);
            this.ObservingHandler.StartObserving(this, "self.connectionOverrideModel.customField3Hidden", NSKeyValueObservingOptions.Initial, SetControlState);
            this.ObservingHandler.StartObserving(this, "overrideCustomFields", NSKeyValueObservingOptions.Initial, SetControlState);
            this.SetModel();
        }

        /// <summary>
        /// If the base check vetoes, nothing is written and the dialog stays open. Otherwise the
        /// flag, the five values and the entity array are copied into the model, and true lets OK
        /// proceed.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            this.ConnectionOverrideModel.OverrideCustomFields = OverrideCustomFields;
            this.ConnectionOverrideModel.SetCustomField1ValueOrSensitive(this.CustomField1Value);
            this.ConnectionOverrideModel.SetCustomField2ValueOrSensitive(this.CustomField2Value);
            this.ConnectionOverrideModel.SetCustomField3ValueOrSensitive(this.CustomField3Value);
            this.ConnectionOverrideModel.SetCustomField4ValueOrSensitive(this.CustomField4Value);
            this.ConnectionOverrideModel.SetCustomField5ValueOrSensitive(this.CustomField5Value);
            // If the "more" dialog was never confirmed, this is the same array reference taken
            // from the model in LoadView.
            this.ConnectionOverrideModel.BaseConnectionOverride.CustomFieldEntities = this.customFieldEntities;
            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the rows from top to bottom: the override checkbox; then for fields 1 to 3 a
        /// sensitivity checkbox row, a text row and a password row (both rows are built and
        /// SetControlState picks one); then fields 4 and 5 as multi-line text views; then the
        /// "more" button row.
        /// </summary>
        private UIGrid BuildUIGrid()
        {
            UIGrid uiGrid = new UIGrid(this.Class.Name);

            // With ContinuouslyUpdatesValue, each keystroke is pushed into the bound property
            // rather than only when editing ends.
            BindingOptions bindingContinuously = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            BindingOptions negateBooleanOption = new BindingOptions()
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            };

            // Override Custom fields
            var tableCheckboxes = uiGrid.CreateBox(false);

            var overrideCustomFieldsCell = new UICheckBoxCell(UIResources.lblOverrideCustomFields);
            // Bound without options, so a click writes overrideCustomFields at once and fires the
            // KVO that re-runs SetControlState.
            overrideCustomFieldsCell.NativeButton.Bind("value", this, "overrideCustomFields", null);
            tableCheckboxes.CreateStandardRow(overrideCustomFieldsCell);

            // Custom Field 1
            var isCustom1SensitiveCell = new UICheckBoxCell(UIResources.lblIsSensitive);
            // Bound straight to the model's key path, so toggling changes CustomField1Hidden
            // immediately rather than on OK, and the observer swaps the rows.
            isCustom1SensitiveCell.NativeButton.Bind("value", this, "self.connectionOverrideModel.customField1Hidden", null);
            isCustom1SensitiveCell.NativeButton.Bind("enabled", this, "overrideCustomFields", null);
            // A 120 spacer, the same figure given to the label cells, fills the label column so
            // the checkbox sits beside the inputs.
            tableCheckboxes.CreateCheckboxRow(new UISpaceCell(120f), isCustom1SensitiveCell);


            var lblCustomField1 = new UILabelCell(UIResources.lblCustomField1, 120f, true);
            // The label is made editable and bound continuously to the model's title, so renaming
            // a field writes to the model as the user types.
            lblCustomField1.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField1Title", bindingContinuously);
            lblCustomField1.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField1.NativeLabel.Editable = true;
            lblCustomField1.NativeLabel.TextColor = Color.DashboardColor;

            // Custom Field 1 Text
            var customField1 = new UITextFieldCell();
            // This binding and the password cell's binding below share customField1Value, so both
            // rows always show the same text.
            customField1.NativeTextField.Bind("value", this, "customField1Value", bindingContinuously);
            customField1.NativeTextField.Bind("enabled", this, "overrideCustomFields", null);
            // The row is kept so SetControlState can show or hide it.
            this.txtRow1 = tableCheckboxes.CreateStandardRow(lblCustomField1, customField1);

            // Custom Field 1 Password
            var lblCustomField1_Pv = new UILabelCell(UIResources.lblCustomField1, 120f, true);
            lblCustomField1_Pv.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField1Title", bindingContinuously);
            lblCustomField1_Pv.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField1_Pv.NativeLabel.Editable = true;
            lblCustomField1_Pv.NativeLabel.TextColor = Color.DashboardColor;

            // The password cell is stored in a field because SetControlState updates its toggle
            // button later.
            this.pvCustom1 = new UIPasswordViewCell(this.Engine);
            // The value binds to the inner TextField, while enabled binds to the password view
            // itself.
            pvCustom1.NativePasswordView.TextField.Bind("value", this, "customField1Value", bindingContinuously);
            pvCustom1.NativePasswordView.Bind("enabled", this, "overrideCustomFields", null);
            this.pvRow1 = tableCheckboxes.CreateStandardRow(lblCustomField1_Pv, pvCustom1);


            // Custom Field 2
            var isCustom2SensitiveCell = new UICheckBoxCell(UIResources.lblIsSensitive);
            isCustom2SensitiveCell.NativeButton.Bind("value", this, "self.connectionOverrideModel.customField2Hidden", null);
            isCustom2SensitiveCell.NativeButton.Bind("enabled", this, "overrideCustomFields", null);
            tableCheckboxes.CreateCheckboxRow(new UISpaceCell(120f), isCustom2SensitiveCell);

            var lblCustomField2 = new UILabelCell(UIResources.lblCustomField2, 120f, true);
            lblCustomField2.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField2Title", bindingContinuously);
            lblCustomField2.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField2.NativeLabel.Editable = true;
            lblCustomField2.NativeLabel.TextColor = Color.DashboardColor;

            // Custom Field 2 Text
            var customField2 = new UITextFieldCell();
            customField2.NativeTextField.Bind("value", this, "customField2Value", bindingContinuously);
            customField2.NativeTextField.Bind("enabled", this, "overrideCustomFields", null);
            this.txtRow2 = tableCheckboxes.CreateStandardRow(lblCustomField2, customField2);

            // Custom Field 2 Password
            var lblCustomField2_Pv = new UILabelCell(UIResources.lblCustomField2, 120f, true);
            lblCustomField2_Pv.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField2Title", bindingContinuously);
            lblCustomField2_Pv.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField2_Pv.NativeLabel.Editable = true;
            lblCustomField2_Pv.NativeLabel.TextColor = Color.DashboardColor;

            this.pvCustom2 = new UIPasswordViewCell(this.Engine);
            // These options match bindingContinuously, but are a separate instance.
            pvCustom2.NativePasswordView.TextField.Bind("value", this, "customField2Value", new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });
            pvCustom2.NativePasswordView.Bind("enabled", this, "overrideCustomFields", null);
            this.pvRow2 = tableCheckboxes.CreateStandardRow(lblCustomField2_Pv, pvCustom2);

            // Custom Field 3
            var isCustom3SensitiveCell = new UICheckBoxCell(UIResources.lblIsSensitive);
            isCustom3SensitiveCell.NativeButton.Bind("value", this, "self.connectionOverrideModel.customField3Hidden", null);
            isCustom3SensitiveCell.NativeButton.Bind("enabled", this, "overrideCustomFields", null);
            tableCheckboxes.CreateCheckboxRow(new UISpaceCell(120f), isCustom3SensitiveCell);

            var lblCustomField3 = new UILabelCell(UIResources.lblCustomField3, 120f, true);
            lblCustomField3.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField3Title", bindingContinuously);
            lblCustomField3.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField3.NativeLabel.Editable = true;
            lblCustomField3.NativeLabel.TextColor = Color.DashboardColor;

            // Custom Field 3 Text
            UITextFieldCell customField3 = new UITextFieldCell();
            customField3.NativeTextField.Bind("value", this, "customField3Value", bindingContinuously);
            customField3.NativeTextField.Bind("enabled", this, "overrideCustomFields", null);
            this.txtRow3 = tableCheckboxes.CreateStandardRow(lblCustomField3, customField3);

            // Custom Field 3 Password
            var lblCustomField3_Pv = new UILabelCell(UIResources.lblCustomField3, 120f, true);
            lblCustomField3_Pv.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField3Title", bindingContinuously);
            lblCustomField3_Pv.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField3_Pv.NativeLabel.Editable = true;
            lblCustomField3_Pv.NativeLabel.TextColor = Color.DashboardColor;

            this.pvCustom3 = new UIPasswordViewCell(this.Engine);
            pvCustom3.NativePasswordView.TextField.Bind("value", this, "customField3Value", new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });
            pvCustom3.NativePasswordView.Bind("enabled", this, "overrideCustomFields", null);
            this.pvRow3 = tableCheckboxes.CreateStandardRow(lblCustomField3_Pv, pvCustom3);

            var lblCustomField4 = new UILabelCell(UIResources.lblCustomField4, 120f, true);
            lblCustomField4.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField4Title", bindingContinuously);
            lblCustomField4.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField4.NativeLabel.Editable = true;
            lblCustomField4.NativeLabel.TextColor = Color.DashboardColor;

            // Field 4 uses a multi-line text view with 70 passed as its size. Field 5 passes 130.
            UITextViewCell customField4 = new UITextViewCell(70, true);
            // Updating continuously keeps the value current while typing, so OK saves text even if
            // the text view never lost focus.
            customField4.NativeTextView.Bind("value", this, "customField4Value", bindingContinuously);
            // Text views bind "editable" rather than "enabled" to follow the override flag.
            customField4.NativeTextView.Bind("editable", this, "overrideCustomFields", null);
            // The row height comes from the cell's own minimum, so a taller text view gets a
            // taller row.
            tableCheckboxes.CreateRow(customField4.GetMinimumRowHeight(), lblCustomField4, customField4);

            var lblCustomField5 = new UILabelCell(UIResources.lblCustomField5, 120f, true);
            lblCustomField5.NativeLabel.Bind("value", this, "self.connectionOverrideModel.customField5Title", bindingContinuously);
            lblCustomField5.NativeLabel.Bind("enabled", this, "overrideCustomFields", null);
            lblCustomField5.NativeLabel.Editable = true;
            lblCustomField5.NativeLabel.TextColor = Color.DashboardColor;

            UITextViewCell customField5 = new UITextViewCell(130, true);
            customField5.NativeTextView.Bind("value", this, "customField5Value", bindingContinuously);
            customField5.NativeTextView.Bind("editable", this, "overrideCustomFields", null);
            tableCheckboxes.CreateRow(customField5.GetMinimumRowHeight(), lblCustomField5, customField5);

            UIButtonCell butMoreCustomFields = new UIButtonCell(UIResources.butMoreCustomFields, false);
            butMoreCustomFields.NativeButton.Bind("enabled", this, "overrideCustomFields", null);
            // Both the subscribe and unsubscribe actions are given to EventSubscriptionHandler,
            // which takes over attaching ShowMoreCustomFields to the button.
            EventSubscriptionHandler.RegisterEventHandler(ShowMoreCustomFields, eventHandler => butMoreCustomFields.NativeButton.Activated += eventHandler, eventHandler => butMoreCustomFields.NativeButton.Activated -= eventHandler);

            // The count label has no enabled binding, so it stays readable while override is off.
            // Its text comes only from moreCustomFieldsCount.
            var lblMoreCustomFieldsCount = new UILabelCell(String.Empty, false);
            lblMoreCustomFieldsCount.NativeLabel.Alignment = NSTextAlignment.Left;
            lblMoreCustomFieldsCount.NativeLabel.Bind("value", this, "moreCustomFieldsCount", null);

            tableCheckboxes.CreateStandardRow(new UISpaceCell(120f),butMoreCustomFields, lblMoreCustomFieldsCount);

            // When LoadView calls this, SetModel has not run yet, so OverrideCustomFields still
            // holds its default of false and the toggle buttons start hidden until SetControlState
            // runs.
            this.pvCustom1.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom1.NativePasswordView.ShowOptionButton = false;

            this.pvCustom2.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom2.NativePasswordView.ShowOptionButton = false;

            this.pvCustom3.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom3.NativePasswordView.ShowOptionButton = false;

            return uiGrid;
        }

        /// <summary>
        /// Runs on every observed change to the override flag or to hidden flags 1 to 3. It
        /// reapplies the toggle buttons and picks rows: for example, when CustomField2Hidden is
        /// true, pvRow2 is shown and txtRow2 is hidden.
        /// </summary>
        private void SetControlState()
        {
            this.pvCustom1.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom1.NativePasswordView.ShowOptionButton = false;

            this.pvCustom2.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom2.NativePasswordView.ShowOptionButton = false;

            this.pvCustom3.NativePasswordView.ShowToggleButton = this.OverrideCustomFields;
            this.pvCustom3.NativePasswordView.ShowOptionButton = false;

            // Each pair is set from one flag and its negation, so exactly one row per field is
            // visible.
            pvRow1.Visible = ConnectionOverrideModel.CustomField1Hidden;
            txtRow1.Visible = !ConnectionOverrideModel.CustomField1Hidden ;

            pvRow2.Visible = ConnectionOverrideModel.CustomField2Hidden;
            txtRow2.Visible = !ConnectionOverrideModel.CustomField2Hidden;

            pvRow3.Visible = ConnectionOverrideModel.CustomField3Hidden;
            txtRow3.Visible = !ConnectionOverrideModel.CustomField3Hidden;
        }

        /// <summary>
        /// Fills in default titles, then copies the flag and the five values from the model into
        /// this controller's KVO properties so the bound controls refresh.
        /// </summary>
        private void SetModel()
        {
            if (this.ConnectionOverrideModel != null)
            {
                // IsNullOrWhiteSpace treats null, "" and "   " alike, and each of them gets the
                // default title. The default is written into the model itself, not only shown.
                if (string.IsNullOrWhiteSpace(ConnectionOverrideModel.CustomField1Title))
                {
                    ConnectionOverrideModel.CustomField1Title = UIResources.lblCustomFieldTitle1;
                }

                if (string.IsNullOrWhiteSpace(ConnectionOverrideModel.CustomField2Title))
                {
                    ConnectionOverrideModel.CustomField2Title = UIResources.lblCustomFieldTitle2;
                }

                if (string.IsNullOrWhiteSpace(ConnectionOverrideModel.CustomField3Title))
                {
                    ConnectionOverrideModel.CustomField3Title = UIResources.lblCustomFieldTitle3;
                }

                if (string.IsNullOrWhiteSpace(ConnectionOverrideModel.CustomField4Title))
                {
                    ConnectionOverrideModel.CustomField4Title = UIResources.lblCustomFieldTitle4;
                }

                if (string.IsNullOrWhiteSpace(ConnectionOverrideModel.CustomField5Title))
                {
                    ConnectionOverrideModel.CustomField5Title = UIResources.lblCustomFieldTitle5;
                }
            }

            // Setting the flag first fires the observer, so the toggle buttons reflect the loaded
            // override state.
            this.OverrideCustomFields = this.ConnectionOverrideModel.OverrideCustomFields;
            this.CustomField1Value = this.ConnectionOverrideModel.GetCustomField1ValueOrSensitive();
            this.CustomField2Value = this.ConnectionOverrideModel.GetCustomField2ValueOrSensitive();
            this.CustomField3Value = this.ConnectionOverrideModel.GetCustomField3ValueOrSensitive();
            // Only fields 4 and 5, the multi-line text views, pass through ReplaceXmlLine. Fields
            // 1 to 3 are used as returned.
            this.CustomField4Value = this.ConnectionOverrideModel.GetCustomField4ValueOrSensitive().ReplaceXmlLine();
            this.CustomField5Value = this.ConnectionOverrideModel.GetCustomField5ValueOrSensitive().ReplaceXmlLine();
        }

        /// <summary>
        /// Opens the extra-fields editor as a sheet on the working array. A result other than OK
        /// leaves the array and the count untouched.
        /// </summary>
        private void ShowMoreCustomFields(object sender, EventArgs e)
        {
            MoreCustomFieldsViewController viewController = new MoreCustomFieldsViewController(customFieldEntities, true);
            try
            {
                // With returnResult set, the sheet's outcome comes back as a Windows Forms
                // DialogResult, which is compared with OK.
                if (DialogHelper.RunSheetForController(viewController, returnResult: true) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // ToArray builds a new array, so the controller keeps its own array instead of the
                // dialog's collection.
                customFieldEntities = viewController.CustomFieldEntities.ToArray();
                MoreCustomFieldsCount = string.Format(UIResources.lblXMoreCustomFields, customFieldEntities.Length);
            }
            finally
            {
                // Release runs in finally, so it happens on the early return, on success and on an
                // exception alike.
                viewController.Release();
            }
        }

        #endregion
    }
}
