/*
 * Builds and drives AppKit grid rows for choosing the credentials of a PAM provider connection,
 * either a custom username and password or a linked PAM account. Setup stores the model, and
 * AddToGrid must come after it, because AddToGrid throws otherwise. AddToGrid creates the rows,
 * binds the text fields to model keys through Cocoa bindings, and observes the model's
 * credentialConnectionID key. "Linked" is derived only from CredentialConnectionID being
 * non-empty, and UpdateVisibility recomputes row visibility from that and from PanelSecretVisible.
 * Dispose releases the key-value observer and the button subscription.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Client.Controls.PamProvider;

public sealed class PamProviderCredentialSelector : NSObject, IDisposable
{
    /// <summary>
    /// Supplies the PAM data source used for feature checks and account lookups, and is passed to
    /// the credential picker prompt.
    /// </summary>
    private readonly ConnectionEngine engine;
    private UIPopUpButtonCell? credentialTypePopUp;
    private UIRow? credentialTypeRow;
    private bool isDisposed;
    private bool isNew;
    private UIButtonCell? linkedCredentialButton;
    private UIRow? linkedCredentialRow;
    private UITextFieldCell? linkedCredentialTextField;
    /// <summary>
    /// Stays null until Setup runs. Until then the property getters return empty strings and the
    /// setters do nothing.
    /// </summary>
    private Scaffolds.PamProviderConnectionModel? pamProviderModel;
    private UIRow? passwordRow;
    private UIPasswordViewCell? passwordView;
    private UIRow? usernameRow;
    private UITextFieldCell? usernameTextField;

    public PamProviderCredentialSelector(ConnectionEngine engine)
    {
        this.engine = engine;
    }

    public string CredentialConnectionID
    {
        get => pamProviderModel?.CredentialConnectionID ?? string.Empty;
        set
        {
            if (pamProviderModel != null)
            {
                pamProviderModel.CredentialConnectionID = value;
            }
        }
    }

    public bool IsCustomSelected => !IsLinkedSelected;

    /// <summary>
    /// For example, a CredentialConnectionID of "" reads as custom, and any non-empty string reads
    /// as linked. This is false before Setup, so IsCustomSelected is then true.
    /// </summary>
    public bool IsLinkedSelected
    {
        get
        {
            if (pamProviderModel == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(pamProviderModel.CredentialConnectionID);
        }
    }

    public string Password
    {
        get => pamProviderModel?.Password ?? string.Empty;
        set
        {
            if (pamProviderModel != null)
            {
                pamProviderModel.Password = value;
            }
        }
    }

    public string Username
    {
        get => pamProviderModel?.Username ?? string.Empty;
        set
        {
            if (pamProviderModel != null)
            {
                pamProviderModel.Username = value;
            }
        }
    }

    /// <summary>
    /// Rows are created in this order: credential type (only when linked credentials are
    /// supported), username, password, then linked credential.
    /// </summary>
    public void AddToGrid(UIBox box, float labelWidth, float controlWidth)
    {
        if (pamProviderModel == null)
        {
            throw new InvalidOperationException("Setup must be called before AddToGrid");
        }

        // ContinuouslyUpdatesValue pushes every keystroke into the model instead of waiting until
        // editing ends.
        BindingOptions bindingOptions = new BindingOptions
        {
            ContinuouslyUpdatesValue = true,
        };

        // When the data source lacks linked-credential support, no type popup is built and
        // credentialTypePopUp stays null. Later code checks for that null before using it.
        if (engine.DataSource.Pam.IsProviderLinkedCredentialSupported)
        {
            credentialTypePopUp = new UIPopUpButtonCell(controlWidth);
            NSMenu menu = new NSMenu();

            // The tags 0 and 1 are what OnCredentialTypeChanged reads. They also match the
            // SelectItem indices, because Custom is added first and Linked second.
            NSMenuItem customItem = new NSMenuItem(UIResources.lblCustom, string.Empty, OnCredentialTypeChanged)
            {
                Tag = 0,
            };
            NSMenuItem linkedItem = new NSMenuItem(UIResources.lblLinked, string.Empty, OnCredentialTypeChanged)
            {
                Tag = 1,
            };

            menu.AddItem(customItem);
            menu.AddItem(linkedItem);

            credentialTypePopUp.NativeButton.Menu = menu;

            credentialTypeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCredentialType, labelWidth, true), credentialTypePopUp);

            // The initial selection mirrors the model, so an existing linked ID opens with Linked
            // chosen.
            bool isLinked = !string.IsNullOrEmpty(pamProviderModel.CredentialConnectionID);
            credentialTypePopUp.NativeButton.SelectItem(isLinked ? 1 : 0);
        }

        usernameTextField = new UITextFieldCell(controlWidth);
        usernameTextField.NativeTextField.Bind("value", pamProviderModel, "username", bindingOptions);
        // After binding, a non-empty stored username is also written directly into the field.
        if (!string.IsNullOrEmpty(pamProviderModel.Username))
        {
            usernameTextField.NativeTextField.StringValue = pamProviderModel.Username;
        }
        usernameRow = box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, labelWidth, true), usernameTextField);

        passwordView = new UIPasswordViewCell(engine, controlWidth + 50);
        passwordView.NativePasswordView.ShowOptionButton = true;
        passwordView.NativePasswordView.ShowToggleButton = true;
        // The stored password is pushed into the field before binding so an existing secret
        // shows in the field.
        if (!string.IsNullOrEmpty(pamProviderModel.Password))
        {
            passwordView.NativePasswordView.TextField.StringValue = pamProviderModel.Password;
        }
        passwordView.NativePasswordView.TextField.Bind("value", pamProviderModel, "password", bindingOptions);
        passwordRow = box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, labelWidth, true), passwordView);

        linkedCredentialTextField = new UITextFieldCell(controlWidth);
        linkedCredentialTextField.RightPadding = 1;
        // The field is display-only. Its text comes from LoadLinkedCredentialName or from the
        // browse prompt.
        linkedCredentialTextField.NativeTextField.Enabled = false;

        NSImage? flatButtonIcon = NSImage.ImageNamed(NSImageName.ActionTemplate);
        // If the named template image is unavailable, an empty image is used so the button can
        // still be created.
        linkedCredentialButton = new UIButtonCell(flatButtonIcon ?? new NSImage(), true);
        // Going through the subscription handler lets Dispose detach the Activated handler.
        eventSubscriptionHandler.RegisterEventHandler(OnBrowseLinkedCredential,
            handler => linkedCredentialButton.NativeButton.Activated += handler,
            handler => linkedCredentialButton.NativeButton.Activated -= handler);

        linkedCredentialRow = box.CreateStandardRow(new UILabelCell(UIResources.lblLinkedCredential, labelWidth, true), linkedCredentialTextField, linkedCredentialButton);

        if (!string.IsNullOrEmpty(pamProviderModel.CredentialConnectionID))
        {
            LoadLinkedCredentialName();
        }

        // The Initial option fires OnCredentialConnectionIDChanged once at registration, and New
        // fires it on each later change to the key.
        observingHandler.StartObserving(pamProviderModel, "credentialConnectionID", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, OnCredentialConnectionIDChanged);

        UpdateVisibility();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only stores the model and the new-entry flag. It must run before AddToGrid.
    /// </summary>
    public void Setup(ConnectionEngine engine, Scaffolds.PamProviderConnectionModel pamProviderModel, bool isNew)
    {
        this.pamProviderModel = pamProviderModel;
        this.isNew = isNew;
    }

    private readonly ObservingHandler observingHandler = new ObservingHandler();
    private readonly EventSubscriptionHandler eventSubscriptionHandler = new EventSubscriptionHandler();
    /// <summary>
    /// Defaults to true, so the custom username and password rows are shown unless a caller hides
    /// them.
    /// </summary>
    private bool panelSecretVisible = true;

    /// <summary>
    /// The setter reapplies visibility at once, so hiding secrets takes effect without waiting for
    /// a model change.
    /// </summary>
    public bool PanelSecretVisible
    {
        get => panelSecretVisible;
        set
        {
            panelSecretVisible = value;
            UpdateVisibility();
        }
    }

    /// <summary>
    /// The isDisposed flag makes sure the observer and subscription are released only once, even if
    /// Dispose is called repeatedly. The base class is still called each time.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            if (disposing)
            {
                observingHandler?.Dispose();
                eventSubscriptionHandler?.Dispose();
            }

            isDisposed = true;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Parses the ID as a Guid and shows the matching account's label. A non-Guid ID or an unknown
    /// account leaves the field text as it was.
    /// </summary>
    private void LoadLinkedCredentialName()
    {
        if (pamProviderModel == null || linkedCredentialTextField == null)
        {
            return;
        }

        string? accountID = pamProviderModel.CredentialConnectionID;
        if (Guid.TryParse(accountID, out Guid entryId))
        {
            var account = engine.DataSource.Pam.GetPamAccount(entryId, null);
            if (account != null)
            {
                linkedCredentialTextField.NativeTextField.StringValue = account.Label ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// An empty result from the prompt, such as a cancelled picker, changes nothing. Otherwise the
    /// ID and the label are stored, and the popup is moved to Linked (index 1).
    /// </summary>
    private void OnBrowseLinkedCredential(object? sender, EventArgs e)
    {
        if (pamProviderModel == null)
        {
            return;
        }

        var (credentialConnection, label, _) = PAMManager.SelectPAMCredentialFromPrompt(engine);
        if (!string.IsNullOrEmpty(credentialConnection))
        {
            pamProviderModel.CredentialConnectionID = credentialConnection;
            linkedCredentialTextField.NativeTextField.StringValue = label;

            if (credentialTypePopUp != null)
            {
                credentialTypePopUp.NativeButton.SelectItem(1);
            }
        }
    }

    private void OnCredentialConnectionIDChanged()
    {
        UpdateVisibility();
        LoadLinkedCredentialName();
    }

    /// <summary>
    /// Tag 1 means Linked. Choosing it opens the picker. On success the custom username and
    /// password are cleared and the new ID is stored. On an empty result the saved values are
    /// written back and the popup reverts to Custom (index 0). Choosing Custom clears the ID and
    /// the label but keeps the username and password.
    /// </summary>
    private void OnCredentialTypeChanged(object? sender, EventArgs e)
    {
        if (sender is NSMenuItem menuItem && pamProviderModel != null)
        {
            int tag = (int)menuItem.Tag;
            bool isLinked = tag == 1;

            if (isLinked)
            {
                string? previousUsername = pamProviderModel.Username;
                string? previousPassword = pamProviderModel.Password;

                var (credentialConnection, label, _) = PAMManager.SelectPAMCredentialFromPrompt(engine);
                if (!string.IsNullOrEmpty(credentialConnection))
                {
                    pamProviderModel.Username = string.Empty;
                    pamProviderModel.Password = string.Empty;
                    pamProviderModel.CredentialConnectionID = credentialConnection;
                    linkedCredentialTextField.NativeTextField.StringValue = label;
                }
                else
                {
                    pamProviderModel.Username = previousUsername;
                    pamProviderModel.Password = previousPassword;
                    credentialTypePopUp?.NativeButton.SelectItem(0);
                }
            }
            else
            {
                pamProviderModel.CredentialConnectionID = string.Empty;
                linkedCredentialTextField.NativeTextField.StringValue = string.Empty;
            }

            // Runs after every branch, so the rows always match the final linked state.
            UpdateVisibility();
        }
    }

    /// <summary>
    /// The username and password rows need both a custom selection and panelSecretVisible, while
    /// the linked row depends only on the linked state. For example, ID "x" with secrets visible
    /// hides username and password and shows the linked row. Rows are still null before AddToGrid
    /// and are then skipped.
    /// </summary>
    private void UpdateVisibility()
    {
        bool isLinked = IsLinkedSelected;
        bool showCustomCredentialFields = !isLinked;

        if (usernameRow != null)
        {
            usernameRow.Visible = showCustomCredentialFields && panelSecretVisible;
        }

        if (passwordRow != null)
        {
            passwordRow.Visible = showCustomCredentialFields && panelSecretVisible;
        }

        if (linkedCredentialRow != null)
        {
            linkedCredentialRow.Visible = isLinked;
        }
    }
}
