/*
 * Builds the ticketing section of the data source settings dialog as a UI grid whose cells are
 * tied by Cocoa bindings to the shared DataSourceSettingsModel, so edits reach the model without
 * copy code. BuildUIGrid creates the type selector. AddTicketingServiceRows then creates every
 * other row and seeds the saved default filter. UpdateTicketingServiceRows shows only the rows
 * that fit the selected type and reruns whenever the type changes. The refresh button asks a Jira
 * system for filters and replaces the model's filter list. On OK, a None type wipes every
 * ticketing setting; otherwise username, password and server URI must be all empty or all filled.
 */
using System.Data;
using AppKit;
using Client;
using RemoteDesktopManager.Business.Shared.Ticketing;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Shared.Ticketing;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using TicketingServiceFilterModel = Client.Scaffolds.DataSourceSettingsModel.TicketingServiceFilterModel;

namespace Daldevel.RemoteDesktopManager;

internal class DataSourceSettingsTicketingServiceTabViewController : BgalvoTecSourceSettingsViewController
{
    #region Variables

    /// <summary>
    /// Label and input widths for every row built in AddTicketingServiceRows; BuildUIGrid repeats
    /// the same 200 and 400 as literals for the type row, so changing these constants alone leaves
    /// that row at the old widths.
    /// </summary>
    private const int LABEL_WIDTH = 200;
    private const int TEXTFIELD_WIDTH = 400;
    
    /// <summary>
    /// Invoked when a check in OnBeforeOKClick fails; focus moves to the failing field only if it
    /// returns true, and a null callback counts as false.
    /// </summary>
    private readonly Func<bool> selectTicketSection;
    private UIButtonCell butRefreshFilters;
    private UIPopUpButtonCell popUpDefaultFilter;
    private UIPopUpButtonCell popUpServiceNowFilter;
    /// <summary>
    /// Rows are kept as fields so UpdateTicketingServiceRows can toggle their visibility; they stay
    /// null until AddTicketingServiceRows runs.
    /// </summary>
    private UIRow ticketingClientIDRow;
    private UIRow ticketingClientSecretRow;
    private UIRow ticketingDefaultFilterRow;
    private UIRow ticketingEnforcementRow;
    private UIRow ticketingPasswordRow;
    private UIRow ticketingServerUriRow;
    private UIBox ticketingServiceBox;
    private UIRow ticketingServiceNowFilterRow;
    private UIRow ticketingServiceNowServerUriRow;
    private UIRow ticketingUsernameRow;
    /// <summary>
    /// These three inputs are kept as fields, unlike the other inputs, because OnBeforeOKClick
    /// moves keyboard focus to them when validation fails.
    /// </summary>
    private UIPasswordViewCell txtTicketingPassword;
    private UITextFieldCell txtTicketingServerUri;
    private UITextFieldCell txtTicketingUsername;

    #endregion

    #region Constructors

    /// <summary>
    /// Used when a native instance already exists; selectTicketSection stays null on this path, so
    /// failed validation never moves focus.
    /// </summary>
    public DataSourceSettingsTicketingServiceTabViewController(NativeHandle handle) : base(handle)
    {
    }

    /// <summary>
    /// Used when the controller is unarchived; like the handle constructor it leaves
    /// selectTicketSection null.
    /// </summary>
    [Export("initWithCoder:")]
    public DataSourceSettingsTicketingServiceTabViewController(NSCoder coder) : base(coder)
    {
    }

    /// <summary>
    /// Constructor for use from code: the engine goes to the base class and the callback is kept
    /// for OnBeforeOKClick.
    /// </summary>
    public DataSourceSettingsTicketingServiceTabViewController(ConnectionEngine engine, Func<bool> selectTicketSection)
        : base(engine)
    {
        this.selectTicketSection = selectTicketSection;
    }

    #endregion

    #region Overrides

    public override void LoadView()
    {
        base.LoadView();

        // base.LoadView runs first so this.View exists before the grid is embedded under it; the
        // view is then sized to the grid's minimum so the tab fits every row.
        var uiGrid = this.BuildUIGrid();
        uiGrid.EmbedUnder(this.View);

        this.View.SetFrameSize(uiGrid.GetMinimumSize());
    }

    public override bool OnBeforeOKClick()
    {
        // Base validation runs first, and a failure there skips all ticketing checks.
        if (!base.OnBeforeOKClick())
            return false;

        // With no ticketing service chosen, every ticketing value is reset, including the Jira
        // REST settings that this tab never shows, and enforcement is forced to Never, so nothing
        // stale is saved and no further check applies.
        if (this.DataSourceSettingsModel.DataSourceSettings.TicketingServiceType == TicketingServiceType.None)
        {
            DataSourceSettingsModel.TicketingServiceServerUri = string.Empty;
            DataSourceSettingsModel.TicketingServiceUsername = string.Empty;
            DataSourceSettingsModel.TicketingServicePassword = string.Empty;
            DataSourceSettingsModel.TicketingServiceNowServerUri = string.Empty;
            DataSourceSettingsModel.TicketingServiceNowClientId = string.Empty;
            DataSourceSettingsModel.TicketingServiceNowClientSecret = string.Empty;
            DataSourceSettingsModel.TicketingServiceFilterID = string.Empty;
            DataSourceSettingsModel.TicketingServiceFilterName = string.Empty;
            DataSourceSettingsModel.SetTicketingEnforcementMode(TicketingServiceEnforcement.Never);
            DataSourceSettingsModel.SetTicketingServiceType(TicketingServiceType.None);
            DataSourceSettingsModel.TicketingServiceJiraRestServerUri = String.Empty;
            DataSourceSettingsModel.TicketingServiceJiraRestDefaultProjectKey = String.Empty;
            DataSourceSettingsModel.TicketingServiceJiraRestSharedAccountName = String.Empty;
            DataSourceSettingsModel.TicketingServiceJiraRestSharedAccountApiKey = String.Empty;
            DataSourceSettingsModel.TicketingServiceJiraRestForceSharedAccount = false;

            return true;
        }

        // Leaving username, password and server URI all empty is accepted whatever non-None type
        // is chosen. Once any one is filled, the checks below require the rest in the order
        // username, password, URI and stop at the first gap. Example: username "admin", empty
        // password and a filled URI show the password message and return false.
        if (string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceUsername) && string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServicePassword) && string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceServerUri))
            return true;
        
        if (string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceUsername))
        {
            UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
            // The field is dereferenced with ! because it is assigned in AddTicketingServiceRows
            // during LoadView; reaching this check before the view loads would throw here.
            if (selectTicketSection?.Invoke() ?? false)
                View.Window.MakeFirstResponder(txtTicketingUsername!.NativeControl);

            return false;
        }
        
        if (string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServicePassword))
        {
            UIManager.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
            if (selectTicketSection?.Invoke() ?? false)
                View.Window.MakeFirstResponder(txtTicketingPassword!.NativeControl);

            return false;
        }
        
        if (string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceServerUri))
        {
            UIManager.ShowValidationMessage(MsgResources.TheTicketingServiceURIIsRequired);
            if (selectTicketSection?.Invoke() ?? false)
                View.Window.MakeFirstResponder(txtTicketingServerUri!.NativeControl);

            return false;
        }

        return true;
    }

    #endregion

    #region Methods

    private void AddTicketingServiceRows()
    {
        // Continuous updates push each keystroke into the model, so the three fields read by
        // OnBeforeOKClick and RefreshTicketFilters hold the typed text even while still being
        // edited; the ServiceNow fields bind without this option and commit when editing ends.
        BindingOptions bindingOptions = new() { ContinuouslyUpdatesValue = true };
        {
            // Each braced block builds one row from a label cell and an input cell and, where
            // visibility is toggled later, stores the row in a field.
            this.ticketingServerUriRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblTicketingServerUri, LABEL_WIDTH, true);
            this.ticketingServerUriRow.AddCell(labelCell);
            
            this.txtTicketingServerUri = new UITextFieldCell(TEXTFIELD_WIDTH);
            this.txtTicketingServerUri.NativeTextField.Bind("value", DataSourceSettingsModel, "ticketingServiceServerUri", bindingOptions);
            this.ticketingServerUriRow.AddCell(this.txtTicketingServerUri);
        }

        {
            // The ServiceNow URI row reuses the generic server URI label; the two URI rows are
            // never visible together, because UpdateTicketingServiceRows shows at most one of them
            // for any type.
            this.ticketingServiceNowServerUriRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblTicketingServerUri, LABEL_WIDTH, true);
            this.ticketingServiceNowServerUriRow.AddCell(labelCell);
            
            UITextFieldCell textFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH);
            textFieldCell.NativeTextField.Bind("value", DataSourceSettingsModel, "ticketingServiceNowServerUri");
            this.ticketingServiceNowServerUriRow.AddCell(textFieldCell);
        }
        {
            // This authentication type row is made with CreateStandardRow and not stored, so
            // nothing in this class ever hides it.
            UIPopUpButtonCell buttonCell = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            // Popup bindings follow the Cocoa pattern: content supplies the objects, contentValues
            // the text shown for each, and selectedObject writes the chosen object back to the
            // model.
            buttonCell.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableTicketingAuthenticationTypes");
            buttonCell.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableTicketingAuthenticationTypes.text");
            buttonCell.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.ticketingAuthenticationType");
            
            this.ticketingServiceBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblAuthenticationType, LABEL_WIDTH, true), buttonCell });
        }

        {
            this.ticketingUsernameRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblUserName, LABEL_WIDTH, true);
            this.ticketingUsernameRow.AddCell(labelCell);
            
            this.txtTicketingUsername = new UITextFieldCell(TEXTFIELD_WIDTH);
            this.txtTicketingUsername.NativeTextField.Bind("value", DataSourceSettingsModel, "ticketingServiceUsername", bindingOptions);
            this.ticketingUsernameRow.AddCell(this.txtTicketingUsername);
        }
        {
            this.ticketingClientIDRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblClientId, LABEL_WIDTH, true);
            this.ticketingClientIDRow.AddCell(labelCell);
            
            UITextFieldCell textFieldCell = new UITextFieldCell(TEXTFIELD_WIDTH);
            textFieldCell.NativeTextField.Bind("value", DataSourceSettingsModel, "ticketingServiceNowClientId");
            this.ticketingClientIDRow.AddCell(textFieldCell);
        }

        {
            // Labelled as an API token but bound to ticketingServicePassword; RefreshTicketFilters
            // sends this value as the Jira ApiKey.
            this.ticketingPasswordRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblApiToken, LABEL_WIDTH, true);
            this.ticketingPasswordRow.AddCell(labelCell);
            
            this.txtTicketingPassword = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH);
            txtTicketingPassword.NativePasswordView.TextField.Bind("value", DataSourceSettingsModel, "ticketingServicePassword", bindingOptions);
            txtTicketingPassword.NativePasswordView.ShowOptionButton = false;
            txtTicketingPassword.NativePasswordView.ShowToggleButton = true;
            this.ticketingPasswordRow.AddCell(txtTicketingPassword);
        }
        
        {
            this.ticketingClientSecretRow = this.ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblClientSecret, LABEL_WIDTH, true);
            this.ticketingClientSecretRow.AddCell(labelCell);
            
            UIPasswordViewCell passwordViewCell = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH);
            passwordViewCell.NativePasswordView.TextField.Bind("value", DataSourceSettingsModel, "ticketingServiceNowClientSecret");
            passwordViewCell.NativePasswordView.ShowOptionButton = false;
            passwordViewCell.NativePasswordView.ShowToggleButton = true;
            this.ticketingClientSecretRow.AddCell(passwordViewCell);
        }

        {
            this.ticketingDefaultFilterRow = this.ticketingServiceBox.CreateRow(32);
            
            UILabelCell labelCell = new UILabelCell(UIResources.lblDefaultFilter, LABEL_WIDTH, true);
            this.ticketingDefaultFilterRow.AddCell(labelCell);

            // Lists AvailableTicketingFilters by name and writes the chosen filter model to
            // SelectedTicketingFilters.
            this.popUpDefaultFilter = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            popUpDefaultFilter.RightPadding = 1;
            popUpDefaultFilter.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableTicketingFilters");
            // A single space is shown in place of a null filter name, so such an entry still takes
            // a visible row in the menu.
            popUpDefaultFilter.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableTicketingFilters.name", new BindingOptions { NullPlaceholder = " " });
            popUpDefaultFilter.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.selectedTicketingFilters");
            this.ticketingDefaultFilterRow.AddCell(this.popUpDefaultFilter);
        }
        
        {
            this.ticketingServiceNowFilterRow = this.ticketingServiceBox.CreateRow(32);
            
            UILabelCell labelCell = new UILabelCell(UIResources.lblDefaultFilter, LABEL_WIDTH, true);
            this.ticketingServiceNowFilterRow.AddCell(labelCell);

            this.popUpServiceNowFilter = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            popUpServiceNowFilter.RightPadding = 1;
            // This popup chooses a filter mode rather than a filter, has no refresh button, and is
            // shown instead of the default filter row for the ServiceNow types.
            popUpServiceNowFilter.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableTicketingServiceFilterModes");
            popUpServiceNowFilter.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableTicketingServiceFilterModes.text", new BindingOptions { NullPlaceholder = " " });
            popUpServiceNowFilter.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.ticketingServiceFilterMode");
            this.ticketingServiceNowFilterRow.AddCell(this.popUpServiceNowFilter);
        }

        {
            // The image-only refresh button is appended to the default filter row after its popup,
            // so that row must already exist; EventSubscriptionHandler receives both the subscribe
            // and unsubscribe actions for the handler.
            this.butRefreshFilters = new UIButtonCell(NSImage.ImageNamed("NSRefreshTemplate"), false);
            this.butRefreshFilters.LeftPadding = 0;
            this.butRefreshFilters.NativeButton.ImagePosition = NSCellImagePosition.ImageOnly;
            EventSubscriptionHandler.RegisterEventHandler(this.ButRefreshFilters_OnActivated, eventHandler => this.butRefreshFilters.Activated += eventHandler, eventHandler => this.butRefreshFilters.Activated -= eventHandler);

            this.ticketingDefaultFilterRow.AddCell(this.butRefreshFilters);
        }
        
        {
            this.ticketingEnforcementRow = this.ticketingServiceBox.CreateRow(32);
            
            UILabelCell labelCell = new UILabelCell(UIResources.lblTicketingEnforcement, LABEL_WIDTH, true);
            this.ticketingEnforcementRow.AddCell(labelCell);
            
            UIPopUpButtonCell buttonCell = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            buttonCell.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableTicketingEnforcements");
            buttonCell.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableTicketingEnforcements.text");
            buttonCell.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.selectedTicketingEnforcements");
            
            this.ticketingEnforcementRow.AddCell(buttonCell);
        }
        // Seeds the filter popup from the saved filter without any server call, so a saved choice
        // shows before any refresh.
        this.LoadDefaultFilter();
    }

    /// <summary>
    /// When a filter ID is saved, builds a one-item list from the saved ID and name (the other two
    /// constructor arguments are empty), then selects the entry whose Id matches the saved ID,
    /// falling back to that single entry. With no saved ID, the model's filter list is left as it
    /// was.
    /// </summary>
    void LoadDefaultFilter()
    {
        if (!string.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceFilterID))
        {
            List<TicketingServiceFilterModel> availableTicketingFilters = new List<TicketingServiceFilterModel>();
            TicketingServiceFilter filter = new TicketingServiceFilter(DataSourceSettingsModel.TicketingServiceFilterID, DataSourceSettingsModel.TicketingServiceFilterName, "", "");
            
            availableTicketingFilters.Add(new TicketingServiceFilterModel(filter));
            DataSourceSettingsModel.AvailableTicketingFilters = availableTicketingFilters.ToArray();

            if (DataSourceSettingsModel.TicketingServiceFilterID == string.Empty || availableTicketingFilters.IsEmpty())
                DataSourceSettingsModel.SelectedTicketingFilters = null;
            else
            {
                TicketingServiceFilterModel tfm = availableTicketingFilters.FirstOrDefault(filter => filter.Id == DataSourceSettingsModel.TicketingServiceFilterID);
                DataSourceSettingsModel.SelectedTicketingFilters = tfm ?? availableTicketingFilters[0];
            }
        }
    }

    private UIGrid.UIGrid BuildUIGrid()
    {
        // The grid is keyed by this controller's Objective-C class name.
        UIGrid.UIGrid uIGrid = new UIGrid.UIGrid(this.Class.Name);
        // ticketingServiceBox must be assigned before AddTicketingServiceRows, which creates all
        // of its rows inside it.
        ticketingServiceBox = uIGrid.CreateBox(UIResources.lblTicketingService);
        
        {
            // The type selector row is not stored and never hidden, so a type can always be
            // chosen; its literal widths match LABEL_WIDTH and TEXTFIELD_WIDTH.
            UIRow row = ticketingServiceBox.CreateRow(32);

            UILabelCell labelCell = new UILabelCell(UIResources.lblTicketingType, 200, true);
            row.AddCell(labelCell);

            UIPopUpButtonCell buttonCell = new UIPopUpButtonCell(400);
            buttonCell.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableTicketingServiceType");
            buttonCell.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableTicketingServiceType.text");
            buttonCell.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.ticketingServiceType");
            row.AddCell(buttonCell);
        }

        // Order matters: rows must exist before UpdateTicketingServiceRows sets their visibility,
        // and the observer comes last because the key-value Initial option notifies at once, which
        // would touch null rows if they were not yet built.
        AddTicketingServiceRows();

        UpdateTicketingServiceRows();

        // Every later change of the model's ticketingServiceType reruns
        // UpdateTicketingServiceRows, so the visible rows follow the type popup.
        ObservingHandler.StartObserving(this, "self.dataSourceSettingsModel.ticketingServiceType", NSKeyValueObservingOptions.Initial, TicketingServiceType_Changed);

        return uIGrid;
    }

    private void ButRefreshFilters_OnActivated(object sender, EventArgs e)
    {
        // Passing true makes a missing username, password or URI produce an error message instead
        // of returning silently.
        this.RefreshTicketFilters(true);
    }

    private float ConvertToRadians(float angle)
    {
        return 6.2831855f;
    }

    /// <summary>
    /// Fetches Jira filters with the typed credentials and replaces the model's filter list.
    /// showError governs only the missing-field message; a null or empty result always shows the
    /// unable-to-connect error.
    /// </summary>
    private void RefreshTicketFilters(bool showError)
    {
        // no point in checking for available ticket filters if no ticketing integration is enabled
        if (DataSourceSettingsModel.DataSourceSettings.TicketingServiceType == TicketingServiceType.None)
        {
            return;
        }

        // All three of username, password and server URI must be filled before any request is
        // made.
        if (!(String.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceUsername) ||
              String.IsNullOrEmpty(DataSourceSettingsModel.TicketingServicePassword) ||
              String.IsNullOrEmpty(DataSourceSettingsModel.TicketingServiceServerUri)))
        {
            using ITicketingSystem system =
                TicketingServiceManager.GetTicketingServiceSystem(Engine, (TicketingServiceType)DataSourceSettingsModel.TicketingServiceType.Value);

            // The using declaration disposes the system when this block ends; a system that is not
            // a JiraTicketingSystem returns here with no message and no change.
            if (system is not JiraTicketingSystem solution)
            {
                return;
            }

            // Filters are requested from the permission scheme endpoint, with the password field
            // sent as the API key.
            TicketingServiceJiraFiltersInvocationInfo invocationInfo = new TicketingServiceJiraFiltersInvocationInfo
            {
                JiraFilterEndpoint = JiraFilterEndpoint.PermissionScheme,
                ServerUri = DataSourceSettingsModel.TicketingServiceServerUri,
                UserName = DataSourceSettingsModel.TicketingServiceUsername,
                ApiKey = DataSourceSettingsModel.TicketingServicePassword,
            };
            var jiraData = solution.GetFilters(invocationInfo);

            // A null response, a null item list and zero items all count as a failed connection
            // and leave the current filter list unchanged.
            if (jiraData?.Items == null || jiraData.Items.Count == 0)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToConnect);
                return;
            }

            List<TicketingServiceFilterModel> availableTicketingFilters = new List<TicketingServiceFilterModel>();
            // Each returned item is wrapped in a TicketingServiceFilterModel and the new array
            // replaces AvailableTicketingFilters, dropping any entry seeded by LoadDefaultFilter.
            availableTicketingFilters.AddRange(jiraData.Items.Select(filter => new TicketingServiceFilterModel(filter)).ToArray() as TicketingServiceFilterModel[] ?? Array.Empty<TicketingServiceFilterModel>());
            DataSourceSettingsModel.AvailableTicketingFilters = availableTicketingFilters.ToArray();

            // The saved filter stays selected when it is among the results, otherwise the first
            // result is chosen, and an empty saved ID clears the selection. Example: results with
            // Ids 10 and 20 and saved ID 20 select 20, while saved ID 99 selects 10.
            if (DataSourceSettingsModel.TicketingServiceFilterID == string.Empty || availableTicketingFilters.IsEmpty())
                DataSourceSettingsModel.SelectedTicketingFilters = null;
            else
            {
                TicketingServiceFilterModel tfm = availableTicketingFilters.FirstOrDefault(filter => filter.Id == DataSourceSettingsModel.TicketingServiceFilterID);
                DataSourceSettingsModel.SelectedTicketingFilters = tfm ?? availableTicketingFilters[0];
            }
        }
        else if (showError)
        {
            UIManager.ShowErrorMessage(MsgResources.YouMustFillAllFieldsBeforeContinuing);
        }
    }

    private void TicketingServiceType_Changed()
    {
        UpdateTicketingServiceRows();
    }

    private void UpdateTicketingServiceRows()
    {
        // The type is read through .Value, so the model must hold a type before this runs. Remedy
        // shows server URI, username, API token, enforcement and the default filter row with its
        // refresh button. Both ServiceNow types show their own URI, client ID, client secret,
        // enforcement and filter mode rows. Any other value, such as None, hides all nine stored
        // rows.
        switch (DataSourceSettingsModel.TicketingServiceType.Value)
        {
            case (int)TicketingServiceType.Remedy:
            {
                this.ticketingServerUriRow.Visible = true;
                this.ticketingUsernameRow.Visible = true;
                this.ticketingPasswordRow.Visible = true;
                this.ticketingServiceNowServerUriRow.Visible = false;
                this.ticketingClientIDRow.Visible = false;
                this.ticketingClientSecretRow.Visible = false;
                this.ticketingEnforcementRow.Visible = true;
                this.ticketingDefaultFilterRow.Visible = true;
                this.ticketingServiceNowFilterRow.Visible = false;
                break;
            }

            case (int)TicketingServiceType.RemedyServiceNowShared:
            case (int)TicketingServiceType.RemedyServiceNowPerUser:
            {
                this.ticketingServerUriRow.Visible = false;
                this.ticketingUsernameRow.Visible = false;
                this.ticketingPasswordRow.Visible = false;
                this.ticketingServiceNowServerUriRow.Visible = true;
                this.ticketingClientIDRow.Visible = true;
                this.ticketingClientSecretRow.Visible = true;
                this.ticketingEnforcementRow.Visible = true;
                this.ticketingDefaultFilterRow.Visible = false;
                this.ticketingServiceNowFilterRow.Visible = true;
                break;
            }
            default:
            {
                this.ticketingServerUriRow.Visible = false;
                this.ticketingUsernameRow.Visible = false;
                this.ticketingPasswordRow.Visible = false;
                this.ticketingServiceNowServerUriRow.Visible = false;
                this.ticketingClientIDRow.Visible = false;
                this.ticketingClientSecretRow.Visible = false;
                this.ticketingEnforcementRow.Visible = false;
                this.ticketingDefaultFilterRow.Visible = false;
                this.ticketingServiceNowFilterRow.Visible = false;
                break;
            }
        }
    }

    #endregion
}
