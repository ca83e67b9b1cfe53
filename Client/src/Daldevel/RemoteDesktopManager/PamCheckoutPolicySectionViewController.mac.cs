/*
 * Builds and drives a macOS settings section where a connection chooses how its PAM checkout
 * policy is resolved: default, inherited, a named policy from the server, or a custom set of
 * properties. LoadView asks the data source for the resolved system defaults, the properties the
 * server supports and the policy list. It builds rows only for supported properties, then copies
 * the connection's stored policy info into the controls. Handlers keep each time field in step
 * with its stepper, cap the checkout time by a custom maximum, and show, hide or enable rows as
 * popups change. On OK, the popups' item tags are written back into the same PamCheckoutPolicyInfo
 * object that was loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.System;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Pam.Dto;
using Daldevel.UIGrid;

using AppKit;
using Foundation;

using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Every control field stays null when the server does not support checkout policies, because
    /// LoadView returns before building anything. For that reason every helper null-checks the
    /// controls it touches.
    /// </summary>
    public class PamCheckoutPolicySectionViewController : BaseSettingsViewController
    {
        private UIPopUpButtonCell? allowOwnerAsApproverPopup;
        private UIPopUpButtonCell? approvalModePopup;
        private UIPopUpButtonCell? checkoutModePopup;
        private UIPopUpButtonCell? checkoutPoliciesPopup;
        private UIRow? checkoutPoliciesRow;
        private UIPopUpButtonCell? checkoutPolicyModePopup;
        private UINumFieldCell? checkoutTimeField;
        private UIPopUpButtonCell? checkoutTimePopup;
        private UIRow? checkoutTimeRow;
        private UIStepperCell? checkoutTimeStepper;
        private UIBox? customPropertiesBox;
        /// <summary>
        /// Resolved system-wide values, used to label each "default" menu item and to tell whether
        /// a stored time differs from the default. Set once in LoadView; while it is null,
        /// CreateCustomPropertiesRows and LoadCustomProperties return early and the reset button
        /// does nothing.
        /// </summary>
        private PamCheckoutPolicy? defaultCheckoutPolicy;
        private UIGrid.UIGrid? grid;
        private UIPopUpButtonCell? includeAdminsPopup;
        private UIPopUpButtonCell? includePamAdminsPopup;
        private UINumFieldCell? maxCheckoutTimeField;
        private UIPopUpButtonCell? maxCheckoutTimePopup;
        private UIRow? maxCheckoutTimeRow;
        private UIStepperCell? maxCheckoutTimeStepper;
        private UIPopUpButtonCell? reasonModePopup;
        private UIButtonCell? resetButton;
        /// <summary>
        /// Flags saying which custom properties the server accepts; a row and its control exist
        /// only when the matching flag was true when the rows were built.
        /// </summary>
        private PamCheckoutPolicySupportedProperties? supportedProperties;
        private UIPopUpButtonCell? ticketNumberModePopup;

        /// <summary>
        /// Every row of the custom-properties box, including the extra value rows for the two times
        /// and the reset row, so UpdateVisibility can show or hide them together.
        /// </summary>
        private readonly List<UIRow> customPropertyRows = [];
        /// <summary>
        /// Policies in the order they appear in the policies popup; a menu item's tag is its index
        /// here, and tag -1 is reserved for the Custom item.
        /// </summary>
        private readonly List<PamCheckoutPolicy> availablePolicies = [];

        /// <summary>
        /// Native-handle constructor required by the Xamarin.Mac binding; it builds nothing,
        /// because the controls are built in LoadView.
        /// </summary>
        public PamCheckoutPolicySectionViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the runtime creates the controller from an archive through initWithCoder:.
        /// </summary>
        [Export("initWithCoder:")]
        public PamCheckoutPolicySectionViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Normal construction path; the engine passed here is what LoadView later queries through
        /// Engine.DataSource.Pam.
        /// </summary>
        public PamCheckoutPolicySectionViewController(ConnectionEngine engine,
            IConnectionTypeDescriptor descriptor)
            : base(engine, descriptor)
        {
        }

        /// <summary>
        /// Builds the whole section once, then loads state in a fixed order: the policies menu must
        /// be filled before LoadCheckoutPolicyMode, because that method looks up the stored policy
        /// ID in availablePolicies.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            // When the server lacks checkout policies, the view is left as the base class made it
            // and every field stays null.
            if (!Engine.DataSource.Pam.IsCheckoutPoliciesSupported)
            {
                return;
            }

            // Both lookups must come before CreateCustomPropertiesRows, which builds nothing while
            // either value is null.
            defaultCheckoutPolicy = Engine.DataSource.Pam.GetPamSystemConfiguration().GetResolvedValues().ToPamCheckoutPolicy();
            supportedProperties = Engine.DataSource.Pam.GetPamCheckoutPolicySupportedProperties();

            grid = new UIGrid.UIGrid(Class.Name ?? nameof(PamCheckoutPolicySectionViewController));
            UIBox box = grid.CreateBox();

            // Checkout Policy Mode
            checkoutPolicyModePopup = new UIPopUpButtonCell(300)!;
            // Each item's tag is the CheckoutPolicyMode value, so SaveCheckoutPolicyMode and
            // UpdateVisibility can cast SelectedTag straight back to the enum.
            NSMenu policyModeMenu = new();
            policyModeMenu.AddItem(new NSMenuItem(UIResources.lblDefault, (Selector?)null, string.Empty) { Tag = (nint)CheckoutPolicyMode.Default });
            policyModeMenu.AddItem(new NSMenuItem(UIResources.lblInherited, (Selector?)null, string.Empty) { Tag = (nint)CheckoutPolicyMode.Inherited });
            policyModeMenu.AddItem(new NSMenuItem(UIResources.lblCustom, (Selector?)null, string.Empty) { Tag = (nint)CheckoutPolicyMode.Specific });
            checkoutPolicyModePopup.NativeButton.Menu = policyModeMenu;

            box.CreateStandardRow(new UILabelCell(UIResources.lblCheckoutPolicyMode, 200, true), checkoutPolicyModePopup);
            checkoutPolicyModePopup.NativeButton.Activated += OnCheckoutPolicyModeChanged;

            // Checkout Policies (when mode == Specific)
            checkoutPoliciesPopup = new UIPopUpButtonCell(300)!;
            // Hidden until UpdateVisibility sees the Specific mode selected.
            checkoutPoliciesRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCheckoutPolicies, 200, true), checkoutPoliciesPopup);
            checkoutPoliciesRow.Visible = false;
            checkoutPoliciesPopup.NativeButton.Activated += OnCheckoutPolicySelectionChanged;

            // Custom Properties (shown when "Custom" is selected in policies)
            customPropertiesBox = grid.CreateBox(UIResources.lblCustomProperties);
            // The box is created even when no custom properties are supported; in that case it
            // stays empty.
            CreateCustomPropertiesRows(customPropertiesBox, 200, 300);

            // The size is measured once here and measured again whenever a row is shown or hidden,
            // since hidden rows change the grid's minimum size.
            View!.PreferredSize = grid.GetMinimumSize(false, true);
            grid.EmbedUnder(View!);

            // Order matters: the policies menu feeds the mode load, and the time maximum and
            // visibility depend on the values the load has selected.
            LoadCheckoutPolicies();
            LoadCheckoutPolicyMode();
            SetCheckoutTimeMaximum();
            UpdateVisibility();
        }

        /// <summary>
        /// Writes the controls back into the connection before the base class handles OK; the base
        /// class result decides whether the dialog closes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            SaveCheckoutPolicyMode();
            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Detaches every handler that CreateCustomPropertiesRows and LoadView attached; popups
        /// without handlers are skipped. Unhooking happens only on the main thread, and the base
        /// Release runs either way.
        /// </summary>
        public override bool Release()
        {
            if (NSThread.IsMain)
            {
                if (checkoutPolicyModePopup?.NativeButton is not null)
                    checkoutPolicyModePopup.NativeButton.Activated -= OnCheckoutPolicyModeChanged;

                if (checkoutPoliciesPopup?.NativeButton is not null)
                    checkoutPoliciesPopup.NativeButton.Activated -= OnCheckoutPolicySelectionChanged;

                if (checkoutModePopup?.NativeButton is not null)
                    checkoutModePopup.NativeButton.Activated -= OnCheckoutModeChanged;

                if (checkoutTimePopup?.NativeButton is not null)
                    checkoutTimePopup.NativeButton.Activated -= OnCheckoutTimePopupChanged;

                if (checkoutTimeStepper?.NativeStepper is not null)
                    checkoutTimeStepper.NativeStepper.Activated -= OnCheckoutTimeStepperChanged;

                if (checkoutTimeField?.NativeTextField is not null)
                    checkoutTimeField.NativeTextField.Changed -= OnCheckoutTimeFieldChanged;

                if (maxCheckoutTimePopup?.NativeButton is not null)
                    maxCheckoutTimePopup.NativeButton.Activated -= OnMaxCheckoutTimePopupChanged;

                if (maxCheckoutTimeStepper?.NativeStepper is not null)
                    maxCheckoutTimeStepper.NativeStepper.Activated -= OnMaxCheckoutTimeStepperChanged;

                if (maxCheckoutTimeField?.NativeTextField is not null)
                    maxCheckoutTimeField.NativeTextField.Changed -= OnMaxCheckoutTimeFieldChanged;

                if (resetButton?.NativeButton is not null)
                    resetButton.NativeButton.Activated -= OnResetToDefaultsClick;
            }

            return base.Release();
        }

        /// <summary>
        /// Repeats the load and the visibility pass, so the controls show ConnectionModel's stored
        /// policy as it stands when the view finishes loading.
        /// </summary>
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            LoadCheckoutPolicyMode();
            UpdateVisibility();
        }

        /// <summary>
        /// Adds one labeled row per supported property, in a fixed order, each one seeded from the
        /// defaults. Every row goes into customPropertyRows and ends hidden. Each of the two time
        /// settings gets a popup row plus a second row holding a number field and a stepper.
        /// </summary>
        [SuppressMessage("Style", "IDE0059", Justification = "idk")]
        private void CreateCustomPropertiesRows(
            UIBox box,
            float labelWidth,
            float controlWidth)
        {
            if (supportedProperties is null || defaultCheckoutPolicy is null)
            {
                return;
            }

            // Checkout Mode
            if (supportedProperties.CheckoutMode)
            {
                checkoutModePopup = new UIPopUpButtonCell(controlWidth);
                // The third argument only decorates the zero-valued menu item's label; the actual
                // selection is set later by LoadCustomProperties.
                LoadEnumPopup(checkoutModePopup, typeof(PamCheckoutMode), (int)defaultCheckoutPolicy.CheckoutMode);
                // Checkout mode is the only enum popup with a handler, because its value decides
                // whether the other custom controls are enabled.
                checkoutModePopup.NativeButton.Activated += OnCheckoutModeChanged;
                UIRow checkoutModeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCheckoutMode, labelWidth, true), checkoutModePopup);
                customPropertyRows.Add(checkoutModeRow);
            }

            // Checkout Approval Mode
            if (supportedProperties.CheckoutApprovalMode)
            {
                approvalModePopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(approvalModePopup, typeof(CheckoutApprovalMode), (int)defaultCheckoutPolicy.CheckoutApprovalMode);
                UIRow approvalModeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCheckoutApprovalMode, labelWidth, true), approvalModePopup);
                customPropertyRows.Add(approvalModeRow);
            }

            // Allow Checkout Owner As Approver
            if (supportedProperties.AllowCheckoutOwnerAsApprover)
            {
                allowOwnerAsApproverPopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(allowOwnerAsApproverPopup, typeof(AllowCheckoutOwnerAsApproverOptions), (int)defaultCheckoutPolicy.AllowCheckoutOwnerAsApprover);
                UIRow allowOwnerRow = box.CreateStandardRow(new UILabelCell(UIResources.lblAllowCheckoutOwnerAsApprover, labelWidth, true), allowOwnerAsApproverPopup);
                customPropertyRows.Add(allowOwnerRow);
            }

            // Include Admins As Approvers
            if (supportedProperties.IncludeAdminsAsApprovers)
            {
                includeAdminsPopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(includeAdminsPopup, typeof(ApproverOptions), (int)defaultCheckoutPolicy.IncludeAdminsAsApprovers);
                UIRow includeAdminsRow = box.CreateStandardRow(new UILabelCell(UIResources.lblIncludeAdminsAsApprover, labelWidth, true), includeAdminsPopup);
                customPropertyRows.Add(includeAdminsRow);
            }

            // Include Managers As Approvers
            if (supportedProperties.IncludeManagersAsApprovers)
            {
                includePamAdminsPopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(includePamAdminsPopup, typeof(ApproverOptions), (int)defaultCheckoutPolicy.IncludeManagersAsApprovers);
                UIRow includePamAdminsRow = box.CreateStandardRow(new UILabelCell(UIResources.lblIncludePAMAdministratorsAsApprover, labelWidth, true), includePamAdminsPopup);
                customPropertyRows.Add(includePamAdminsRow);
            }

            // Checkout Reason Mode
            if (supportedProperties.CheckoutReasonMode)
            {
                reasonModePopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(reasonModePopup, typeof(CheckoutReasonMode), (int)defaultCheckoutPolicy.CheckoutReasonMode);
                UIRow reasonRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCheckoutReasonMode, labelWidth, true), reasonModePopup);
                customPropertyRows.Add(reasonRow);
            }

            // Checkout Time (Default/Custom + value + stepper)
            if (supportedProperties.CheckoutTime)
            {
                // Narrower than the other popups, because its value row below carries the field
                // and the stepper.
                checkoutTimePopup = new UIPopUpButtonCell(150);
                // Here the default argument is the default checkout time itself, so the Default
                // item reads like "Default (60)" when the resolved default is 60.
                LoadEnumPopup(checkoutTimePopup, typeof(CheckoutTimeMode), defaultCheckoutPolicy.CheckoutTime);

                // The field and the stepper are built with the same numeric arguments and the same
                // starting value of 10, so the two agree before any policy is loaded.
                checkoutTimeField = new UINumFieldCell(100, 1, 10080);
                checkoutTimeField.NativeTextField.IntValue = 10;
                checkoutTimeField.RightPadding = 1;

                checkoutTimeStepper = new UIStepperCell(1, 10080);
                checkoutTimeStepper.NativeStepper.IntValue = 10;

                UIRow checkoutTimeLabelRow = box.CreateStandardRow(new UILabelCell($"{UIResources.lblCheckoutTime} ({UIResources.lblMinutes})", labelWidth, true), checkoutTimePopup);
                customPropertyRows.Add(checkoutTimeLabelRow);

                // The space cell lines the field up under the popup; the row stays hidden until
                // the popup's tag is 1.
                checkoutTimeRow = box.CreateStandardRow(new UISpaceCell(labelWidth), checkoutTimeField, checkoutTimeStepper);
                checkoutTimeRow.Visible = false;
                customPropertyRows.Add(checkoutTimeRow);

                checkoutTimeStepper.NativeStepper.Activated += OnCheckoutTimeStepperChanged;
                checkoutTimeField.NativeTextField.Changed += OnCheckoutTimeFieldChanged;
                checkoutTimePopup.NativeButton.Activated += OnCheckoutTimePopupChanged;
            }

            // Max Checkout Time (Default/Custom + value + stepper)
            if (supportedProperties.MaxCheckoutTime)
            {
                // Built the same way as the checkout-time controls; its value also feeds
                // SetCheckoutTimeMaximum.
                maxCheckoutTimePopup = new UIPopUpButtonCell(150);
                LoadEnumPopup(maxCheckoutTimePopup, typeof(CheckoutTimeMode), defaultCheckoutPolicy.MaxCheckoutTime);

                maxCheckoutTimeField = new UINumFieldCell(100, 1, 10080);
                maxCheckoutTimeField.NativeTextField.IntValue = 10;
                maxCheckoutTimeField.RightPadding = 1;

                maxCheckoutTimeStepper = new UIStepperCell(1, 10080);
                maxCheckoutTimeStepper.NativeStepper.IntValue = 10;

                UIRow maxCheckoutTimeLabelRow = box.CreateStandardRow(new UILabelCell($"{UIResources.lblMaxCheckoutTime} ({UIResources.lblMinutes})", labelWidth, true), maxCheckoutTimePopup);
                customPropertyRows.Add(maxCheckoutTimeLabelRow);

                maxCheckoutTimeRow = box.CreateStandardRow(new UISpaceCell(labelWidth), maxCheckoutTimeField, maxCheckoutTimeStepper);
                maxCheckoutTimeRow.Visible = false;
                customPropertyRows.Add(maxCheckoutTimeRow);

                maxCheckoutTimeStepper.NativeStepper.Activated += OnMaxCheckoutTimeStepperChanged;
                maxCheckoutTimeField.NativeTextField.Changed += OnMaxCheckoutTimeFieldChanged;
                maxCheckoutTimePopup.NativeButton.Activated += OnMaxCheckoutTimePopupChanged;
            }

            // Checkout Ticket Number Mode
            if (supportedProperties.CheckoutTicketNumberMode)
            {
                ticketNumberModePopup = new UIPopUpButtonCell(controlWidth);
                LoadEnumPopup(ticketNumberModePopup, typeof(CheckoutTicketNumberMode), (int)defaultCheckoutPolicy.CheckoutTicketNumberMode);
                UIRow ticketRow = box.CreateStandardRow(new UILabelCell(UIResources.lblPamCheckoutTicketNumberMode, labelWidth, true), ticketNumberModePopup);
                customPropertyRows.Add(ticketRow);
            }

            // Reset to Defaults button
            resetButton = new UIButtonCell(UIResources.lblResetToDefaults, false);
            resetButton.NativeButton.Activated += OnResetToDefaultsClick;
            UIRow resetRow = box.CreateStandardRow(new UISpaceCell(labelWidth), resetButton);
            customPropertyRows.Add(resetRow);

            // Rows start hidden whatever was built; UpdateVisibility decides later whether the
            // Custom policy is selected.
            foreach (UIRow row in customPropertyRows)
            {
                row.Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds the policies menu from scratch, with Custom first. Example: server policies A
        /// and B give items Custom (tag -1), A (tag 0) and B (tag 1). Clearing availablePolicies
        /// first keeps tags and indexes aligned if this runs again.
        /// </summary>
        private void LoadCheckoutPolicies()
        {
            NSMenu menu = new();
            availablePolicies.Clear();

            NSMenuItem customItem = new(UIResources.lblCustom, (Selector?)null, string.Empty) { Tag = -1 };
            menu.AddItem(customItem);

            // A null result leaves only the Custom item in the menu.
            PamCheckoutPolicy[]? policies = Engine.DataSource.Pam.GetAllCheckoutPolicies(true);

            if (policies is not null)
            {
                int counter = 0;

                foreach (PamCheckoutPolicy policy in policies)
                {
                    availablePolicies.Add(policy);

                    NSMenuItem item = new(policy.Name, (Selector?)null, string.Empty)
                    {
                        Tag = counter++,
                    };
                    menu.AddItem(item);
                }
            }

            // The menu is assigned last, so the popup never shows a half-filled menu.
            if (checkoutPoliciesPopup is not null)
            {
                checkoutPoliciesPopup.NativeButton.Menu = menu;
            }
        }

        /// <summary>
        /// Reads the connection's stored policy info into the controls. The mode popup is selected
        /// by its enum tag; for Specific, the stored policy ID picks the matching list item or
        /// falls back to Custom.
        /// </summary>
        private void LoadCheckoutPolicyMode()
        {
            if (checkoutPolicyModePopup is null || ConnectionModel?.Connection is null)
            {
                return;
            }

            // VaultPamUser connections keep their policy on PAMProvider and all others on PAM;
            // SaveCheckoutPolicyMode uses the same branch, so loading and saving touch the same
            // object.
            PamCheckoutPolicyInfo info = ConnectionModel.Connection.ConnectionType == ConnectionType.VaultPamUser
                ? ConnectionModel.Connection.PAMProvider.CheckoutPolicy
                : ConnectionModel.Connection.PAM.CheckoutPolicy;

            checkoutPolicyModePopup.NativeButton.SelectItemWithTag((nint)info.PolicyMode);

            // Select the specific policy if mode is Specific
            if (checkoutPoliciesPopup is not null && info.PolicyMode == CheckoutPolicyMode.Specific)
            {
                if (Guid.TryParse(info.PolicyID, out Guid policyId))
                {
                    // Example: if the stored ID belongs to B in [A, B], FindIndex returns 1, and
                    // tag 1 is B's item. An ID no longer on the server returns -1 and selects
                    // Custom.
                    int index = availablePolicies.FindIndex(p => p.ID == policyId);

                    if (index >= 0)
                    {
                        checkoutPoliciesPopup.NativeButton.SelectItemWithTag(index);
                    }
                    else
                    {
                        checkoutPoliciesPopup.NativeButton.SelectItemWithTag(-1);
                    }
                }
                else
                {
                    // A blank or unparsable ID is shown as Custom.
                    checkoutPoliciesPopup.NativeButton.SelectItemWithTag(-1);
                }
            }

            // Load custom properties values
            LoadCustomProperties(info.Policy);
            UpdateCustomPropertiesVisibility();
        }

        /// <summary>
        /// Each popup is selected by the enum value cast to a tag, which matches the tags
        /// LoadEnumPopup gave its items. The two times are mapped onto a Default/Custom choice plus
        /// a number.
        /// </summary>
        private void LoadCustomProperties(PamCheckoutPolicy policy)
        {
            if (supportedProperties is null || defaultCheckoutPolicy is null)
            {
                return;
            }

            if (checkoutModePopup is not null)
            {
                checkoutModePopup.NativeButton.SelectItemWithTag((nint)policy.CheckoutMode);
            }

            if (approvalModePopup is not null)
            {
                approvalModePopup.NativeButton.SelectItemWithTag((nint)policy.CheckoutApprovalMode);
            }

            if (allowOwnerAsApproverPopup is not null)
            {
                allowOwnerAsApproverPopup.NativeButton.SelectItemWithTag((nint)policy.AllowCheckoutOwnerAsApprover);
            }

            if (includeAdminsPopup is not null)
            {
                includeAdminsPopup.NativeButton.SelectItemWithTag((nint)policy.IncludeAdminsAsApprovers);
            }

            if (includePamAdminsPopup is not null)
            {
                includePamAdminsPopup.NativeButton.SelectItemWithTag((nint)policy.IncludeManagersAsApprovers);
            }

            if (reasonModePopup is not null)
            {
                reasonModePopup.NativeButton.SelectItemWithTag((nint)policy.CheckoutReasonMode);
            }

            if (checkoutTimePopup is not null && checkoutTimeField is not null)
            {
                // A time counts as custom only when it is positive and differs from the default.
                // Example: with a default of 60, a stored 60 shows Default, 0 shows Default with
                // 10 in the field, and 30 shows Custom (tag 1) with 30.
                bool isCustom = policy.CheckoutTime > 0 && policy.CheckoutTime != defaultCheckoutPolicy.CheckoutTime;
                checkoutTimePopup.NativeButton.SelectItemWithTag(isCustom ? 1 : 0);
                // A stored 0 or less means no custom time, so the field falls back to 10 rather
                // than showing 0.
                int value = policy.CheckoutTime > 0 ? policy.CheckoutTime : 10;
                checkoutTimeField.NativeTextField.IntValue = value;

                if (checkoutTimeStepper is not null)
                {
                    checkoutTimeStepper.NativeStepper.IntValue = value;
                }
            }

            if (maxCheckoutTimePopup is not null && maxCheckoutTimeField is not null)
            {
                bool isCustom = policy.MaxCheckoutTime > 0 && policy.MaxCheckoutTime != defaultCheckoutPolicy.MaxCheckoutTime;
                maxCheckoutTimePopup.NativeButton.SelectItemWithTag(isCustom ? 1 : 0);
                int value = policy.MaxCheckoutTime > 0 ? policy.MaxCheckoutTime : 10;
                maxCheckoutTimeField.NativeTextField.IntValue = value;

                if (maxCheckoutTimeStepper is not null)
                {
                    maxCheckoutTimeStepper.NativeStepper.IntValue = value;
                }
            }

            if (ticketNumberModePopup is not null)
            {
                ticketNumberModePopup.NativeButton.SelectItemWithTag((nint)policy.CheckoutTicketNumberMode);
            }

            // The maximum can change with the loaded values, so the checkout-time limit is
            // recomputed after both times are set.
            SetCheckoutTimeMaximum();
        }

        /// <summary>
        /// Fills a popup with one item per enum member; each item's tag is the member's value and
        /// its title comes from BusinessResources under the key "EnumName_MemberName", falling back
        /// to the raw name. Enums passed here must be int-backed, since each boxed value is unboxed
        /// directly to int.
        /// </summary>
        private void LoadEnumPopup(
            UIPopUpButtonCell popup,
            Type enumType,
            int defaultValue)
        {
            NSMenu menu = new();
            Array values = Enum.GetValues(enumType);

            foreach (object? value in values)
            {
                if (value is null)
                {
                    continue;
                }

                int intValue = (int)value;
                string? name = Enum.GetName(enumType, value) ?? value.ToString() ?? string.Empty;
                string localizedName = BusinessResources.ResourceManager.GetString($"{enumType.Name}_{name}") ?? name;

                // Mark as default
                if (intValue == 0 && name != "Custom")
                {
                    if (enumType.Name == "CheckoutTimeMode")
                    {
                        // For time modes the hint is the number of minutes, e.g. "Default (60)".
                        localizedName = $"{localizedName} ({defaultValue})";
                    }
                    else if (defaultValue != 0)
                    {
                        // For other modes, show the resolved default name
                        string? defaultName = Enum.GetName(enumType, defaultValue);
                        string? localizedDefaultName = defaultName != null
                            ? BusinessResources.ResourceManager.GetString($"{enumType.Name}_{defaultName}")
                            : null;

                        if (localizedDefaultName != null)
                            localizedName = $"{localizedName} ({localizedDefaultName})";
                    }
                }

                NSMenuItem item = new(localizedName, (Selector?)null, string.Empty)
                {
                    Tag = intValue,
                };
                menu.AddItem(item);
            }

            popup.NativeButton.Menu = menu;
        }

        /// <summary>
        /// A change of checkout mode enables or disables the other custom controls.
        /// </summary>
        private void OnCheckoutModeChanged(
            object? sender,
            EventArgs e)
        {
            UpdateCustomPropertiesVisibility();
        }

        /// <summary>
        /// The policy mode decides whether the policies row is shown, and with it the custom box.
        /// </summary>
        private void OnCheckoutPolicyModeChanged(
            object? sender,
            EventArgs e)
        {
            UpdateVisibility();
        }

        /// <summary>
        /// Picking Custom (tag -1) shows the custom box; picking a named policy hides it.
        /// </summary>
        private void OnCheckoutPolicySelectionChanged(
            object? sender,
            EventArgs e)
        {
            UpdateVisibility();
        }

        /// <summary>
        /// Mirrors the typed value into the stepper so the next step starts from it.
        /// </summary>
        private void OnCheckoutTimeFieldChanged(
            object? sender,
            EventArgs e)
        {
            if (checkoutTimeStepper is not null && checkoutTimeField is not null)
            {
                checkoutTimeStepper.NativeStepper.IntValue = checkoutTimeField.NativeTextField.IntValue;
            }
        }

        /// <summary>
        /// Switching a time between Default and Custom shows or hides its value row, and the
        /// checkout-time limit is recomputed too.
        /// </summary>
        private void OnCheckoutTimePopupChanged(
            object? sender,
            EventArgs e)
        {
            SetCheckoutTimeMaximum();
            UpdateCustomPropertiesVisibility();
        }

        /// <summary>
        /// Mirrors the stepper into the field; the field's Changed handler is not relied on to do
        /// this.
        /// </summary>
        private void OnCheckoutTimeStepperChanged(
            object? sender,
            EventArgs e)
        {
            if (checkoutTimeStepper is not null && checkoutTimeField is not null)
            {
                checkoutTimeField.NativeTextField.IntValue = checkoutTimeStepper.NativeStepper.IntValue;
            }
        }

        /// <summary>
        /// Unlike the checkout-time handlers, both max handlers also reapply the limit, because the
        /// max value is what caps the checkout time.
        /// </summary>
        private void OnMaxCheckoutTimeFieldChanged(
            object? sender,
            EventArgs e)
        {
            if (maxCheckoutTimeStepper is not null && maxCheckoutTimeField is not null)
            {
                maxCheckoutTimeStepper.NativeStepper.IntValue = maxCheckoutTimeField.NativeTextField.IntValue;
            }

            SetCheckoutTimeMaximum();
        }

        /// <summary>
        /// Selecting Custom (tag 1) makes the max field's value the cap; Default lifts the cap to
        /// 9999.
        /// </summary>
        private void OnMaxCheckoutTimePopupChanged(
            object? sender,
            EventArgs e)
        {
            SetCheckoutTimeMaximum();
            UpdateCustomPropertiesVisibility();
        }

        private void OnMaxCheckoutTimeStepperChanged(
            object? sender,
            EventArgs e)
        {
            if (maxCheckoutTimeStepper is not null && maxCheckoutTimeField is not null)
            {
                maxCheckoutTimeField.NativeTextField.IntValue = maxCheckoutTimeStepper.NativeStepper.IntValue;
            }

            SetCheckoutTimeMaximum();
        }

        /// <summary>
        /// Puts every custom control back on its Default member and both times back to 10. It
        /// leaves the policy mode and policy popups alone, and it does nothing at all while
        /// defaultCheckoutPolicy is null.
        /// </summary>
        private void OnResetToDefaultsClick(
            object? sender,
            EventArgs e)
        {
            if (defaultCheckoutPolicy is not null)
            {
                if (checkoutModePopup is not null)
                {
                    checkoutModePopup.NativeButton.SelectItemWithTag((nint)PamCheckoutMode.Default);
                }

                if (approvalModePopup is not null)
                {
                    approvalModePopup.NativeButton.SelectItemWithTag((nint)CheckoutApprovalMode.Default);
                }

                if (allowOwnerAsApproverPopup is not null)
                {
                    allowOwnerAsApproverPopup.NativeButton.SelectItemWithTag((nint)AllowCheckoutOwnerAsApproverOptions.Default);
                }

                if (includeAdminsPopup is not null)
                {
                    includeAdminsPopup.NativeButton.SelectItemWithTag((nint)ApproverOptions.Default);
                }

                if (includePamAdminsPopup is not null)
                {
                    includePamAdminsPopup.NativeButton.SelectItemWithTag((nint)ApproverOptions.Default);
                }

                if (reasonModePopup is not null)
                {
                    reasonModePopup.NativeButton.SelectItemWithTag((nint)CheckoutReasonMode.Default);
                }

                if (checkoutTimePopup is not null && checkoutTimeField is not null)
                {
                    checkoutTimePopup.NativeButton.SelectItemWithTag((nint)CheckoutTimeMode.Default);
                    checkoutTimeField.NativeTextField.IntValue = 10;

                    if (checkoutTimeStepper is not null)
                    {
                        checkoutTimeStepper.NativeStepper.IntValue = 10;
                    }
                }

                if (maxCheckoutTimePopup is not null && maxCheckoutTimeField is not null)
                {
                    maxCheckoutTimePopup.NativeButton.SelectItemWithTag((nint)CheckoutTimeMode.Default);
                    maxCheckoutTimeField.NativeTextField.IntValue = 10;

                    if (maxCheckoutTimeStepper is not null)
                    {
                        maxCheckoutTimeStepper.NativeStepper.IntValue = 10;
                    }
                }

                if (ticketNumberModePopup is not null)
                {
                    ticketNumberModePopup.NativeButton.SelectItemWithTag((nint)CheckoutTicketNumberMode.Default);
                }

                // Both times are now Default, so the cap goes back to 9999 and the value rows are
                // hidden again.
                SetCheckoutTimeMaximum();
                UpdateCustomPropertiesVisibility();
            }
        }

        /// <summary>
        /// Writes the popups back into the same PamCheckoutPolicyInfo that LoadCheckoutPolicyMode
        /// read. Custom properties are saved only when the Specific mode is paired with the Custom
        /// item.
        /// </summary>
        private void SaveCheckoutPolicyMode()
        {
            if (checkoutPolicyModePopup is null || ConnectionModel?.Connection is null)
            {
                return;
            }

            PamCheckoutPolicyInfo info = ConnectionModel.Connection.ConnectionType == ConnectionType.VaultPamUser
                ? ConnectionModel.Connection.PAMProvider.CheckoutPolicy
                : ConnectionModel.Connection.PAM.CheckoutPolicy;

            // The menu tags are CheckoutPolicyMode values, so the cast gives back the chosen mode.
            info.PolicyMode = (CheckoutPolicyMode)(int)checkoutPolicyModePopup.NativeButton.SelectedTag;

            if (info.PolicyMode == CheckoutPolicyMode.Specific)
            {
                if (checkoutPoliciesPopup is not null)
                {
                    int selectedTag = (int)checkoutPoliciesPopup.NativeButton.SelectedTag;

                    // Custom clears the policy ID, so the properties stored in info.Policy apply
                    // instead of a named policy.
                    if (selectedTag == -1)
                    {
                        info.PolicyID = string.Empty;
                        SaveCustomProperties(info.Policy);
                    }
                    else if (selectedTag >= 0 && selectedTag < availablePolicies.Count)
                    {
                        PamCheckoutPolicy selectedPolicy = availablePolicies[selectedTag];
                        info.PolicyID = selectedPolicy.ID.HasValue ? selectedPolicy.ID.Value.ToString() : string.Empty;
                    }
                }
                else
                {
                    SaveCustomProperties(info.Policy);
                }
            }
            else
            {
                // Default and Inherited modes keep no policy ID; info.Policy is left as it was.
                info.PolicyID = string.Empty;
            }
        }

        /// <summary>
        /// Copies each built popup's selected tag into the policy as its enum. A property whose
        /// control was never built keeps its current value.
        /// </summary>
        private void SaveCustomProperties(PamCheckoutPolicy policy)
        {
            if (checkoutModePopup is not null)
            {
                policy.CheckoutMode = (PamCheckoutMode)(int)checkoutModePopup.NativeButton.SelectedTag;
            }

            if (approvalModePopup is not null)
            {
                policy.CheckoutApprovalMode = (CheckoutApprovalMode)(int)approvalModePopup.NativeButton.SelectedTag;
            }

            if (allowOwnerAsApproverPopup is not null)
            {
                policy.AllowCheckoutOwnerAsApprover = (AllowCheckoutOwnerAsApproverOptions)(int)allowOwnerAsApproverPopup.NativeButton.SelectedTag;
            }

            if (includeAdminsPopup is not null)
            {
                policy.IncludeAdminsAsApprovers = (ApproverOptions)(int)includeAdminsPopup.NativeButton.SelectedTag;
            }

            if (includePamAdminsPopup is not null)
            {
                policy.IncludeManagersAsApprovers = (ApproverOptions)(int)includePamAdminsPopup.NativeButton.SelectedTag;
            }

            if (reasonModePopup is not null)
            {
                policy.CheckoutReasonMode = (CheckoutReasonMode)(int)reasonModePopup.NativeButton.SelectedTag;
            }

            if (checkoutTimePopup is not null && checkoutTimeField is not null)
            {
                // Tag 1 saves the field's minutes; Default saves 0, the same "no custom time"
                // value that LoadCustomProperties reads back as Default.
                policy.CheckoutTime = checkoutTimePopup.NativeButton.SelectedTag == 1
                    ? checkoutTimeField.NativeTextField.IntValue
                    : 0;
            }

            if (maxCheckoutTimePopup is not null && maxCheckoutTimeField is not null)
            {
                policy.MaxCheckoutTime = maxCheckoutTimePopup.NativeButton.SelectedTag == 1
                    ? maxCheckoutTimeField.NativeTextField.IntValue
                    : 0;

                // A custom checkout time is saved within a custom max checkout time.
                if (checkoutTimePopup is not null && policy.CheckoutTime > 0 && policy.MaxCheckoutTime > 0)
                    policy.CheckoutTime = Math.Min(policy.CheckoutTime, policy.MaxCheckoutTime);
            }

            if (ticketNumberModePopup is not null)
            {
                policy.CheckoutTicketNumberMode = (CheckoutTicketNumberMode)(int)ticketNumberModePopup.NativeButton.SelectedTag;
            }
        }

        /// <summary>
        /// Caps the checkout-time field and stepper at the custom max value, or at 9999 when the
        /// max is on Default. It returns early unless the checkout-time field and both max controls
        /// exist.
        /// </summary>
        private void SetCheckoutTimeMaximum()
        {
            if (checkoutTimeField is null || maxCheckoutTimePopup is null || maxCheckoutTimeField is null)
            {
                return;
            }

            // always preserve values
            int checkoutTime = checkoutTimeField.NativeTextField.IntValue;

            // Example: a custom max of 90 sets 90 as the formatter and stepper maximum; Default
            // sets 9999.
            int maximum = maxCheckoutTimePopup.NativeButton.SelectedTag == 1
                ? maxCheckoutTimeField.NativeTextField.IntValue
                : 9999;

            if (checkoutTimeField.NativeTextField.Formatter is NSNumberFormatter numberFormatter)
                numberFormatter.Maximum = maximum;

            if (checkoutTimeStepper is not null)
                checkoutTimeStepper.NativeStepper.MaxValue = maximum;

            checkoutTimeField.NativeTextField.IntValue = checkoutTime;

            if (checkoutTimeStepper is not null)
            {
                checkoutTimeStepper.NativeStepper.IntValue = checkoutTime;
            }
        }

        /// <summary>
        /// Enables the other custom controls unless checkout mode's tag is 1, then shows each time
        /// value row only while its popup is on tag 1. With no checkout-mode popup, nothing here
        /// runs, including the time-row updates and the resize.
        /// </summary>
        private void UpdateCustomPropertiesVisibility()
        {
            if (checkoutModePopup is null)
            {
                return;
            }

            // Only the checkout-mode value is checked; the checkout-mode popup itself always stays
            // enabled.
            bool enableCustomProperties = checkoutModePopup.NativeButton.SelectedTag != 1;

            if (approvalModePopup is not null)
            {
                approvalModePopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (allowOwnerAsApproverPopup is not null)
            {
                allowOwnerAsApproverPopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (includeAdminsPopup is not null)
            {
                includeAdminsPopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (includePamAdminsPopup is not null)
            {
                includePamAdminsPopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (reasonModePopup is not null)
            {
                reasonModePopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (checkoutTimePopup is not null)
            {
                checkoutTimePopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (checkoutTimeField is not null)
            {
                checkoutTimeField.NativeTextField.Enabled = enableCustomProperties;
            }

            if (checkoutTimeStepper is not null)
            {
                checkoutTimeStepper.NativeStepper.Enabled = enableCustomProperties;
            }

            if (maxCheckoutTimePopup is not null)
            {
                maxCheckoutTimePopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (maxCheckoutTimeField is not null)
            {
                maxCheckoutTimeField.NativeTextField.Enabled = enableCustomProperties;
            }

            if (maxCheckoutTimeStepper is not null)
            {
                maxCheckoutTimeStepper.NativeStepper.Enabled = enableCustomProperties;
            }

            if (ticketNumberModePopup is not null)
            {
                ticketNumberModePopup.NativeButton.Enabled = enableCustomProperties;
            }

            if (resetButton is not null)
            {
                resetButton.NativeButton.Enabled = enableCustomProperties;
            }

            // Update checkout time value field visibility based on popup state
            if (checkoutTimeRow is not null && checkoutTimePopup is not null)
            {
                bool showCheckoutTimeValue = checkoutTimePopup.NativeButton.SelectedTag == 1;
                checkoutTimeRow.Visible = showCheckoutTimeValue;
            }

            // Update max checkout time value field visibility based on popup state
            if (maxCheckoutTimeRow is not null && maxCheckoutTimePopup is not null)
            {
                bool showMaxCheckoutTimeValue = maxCheckoutTimePopup.NativeButton.SelectedTag == 1;
                maxCheckoutTimeRow.Visible = showMaxCheckoutTimeValue;
            }

            // Resize the view to fit the new content
            if (grid is not null)
            {
                View!.PreferredSize = grid.GetMinimumSize(false, true);
            }
        }

        /// <summary>
        /// Shows the policies row only for the Specific mode, and shows the custom box and its rows
        /// only when Specific is paired with the Custom item. Then it re-runs the per-row rules.
        /// </summary>
        private void UpdateVisibility()
        {
            if (checkoutPolicyModePopup is null)
            {
                return;
            }

            CheckoutPolicyMode policyMode = (CheckoutPolicyMode)(int)checkoutPolicyModePopup.NativeButton.SelectedTag;
            bool showPolicies = policyMode == CheckoutPolicyMode.Specific;

            if (checkoutPoliciesRow is not null)
            {
                checkoutPoliciesRow.Visible = showPolicies;
            }

            // Any mode other than Specific hides the custom box even if Custom is still selected
            // in the hidden policies popup.
            bool showCustomProperties = false;

            if (showPolicies && checkoutPoliciesPopup is not null)
            {
                showCustomProperties = checkoutPoliciesPopup.NativeButton.SelectedTag == -1; //custom
            }

            if (customPropertiesBox is not null)
            {
                customPropertiesBox.Visible = showCustomProperties;
            }

            // This shows every row, the time value rows included. The call that follows hides
            // those value rows again when their popups are on Default, so this order must stay.
            foreach (UIRow row in customPropertyRows)
            {
                row.Visible = showCustomProperties;
            }

            UpdateCustomPropertiesVisibility();

            // Visibility changes alter the grid's minimum size, so the preferred size is
            // recomputed last.
            if (grid is not null)
            {
                View!.PreferredSize = grid.GetMinimumSize(false, true);
            }
        }
    }
}
