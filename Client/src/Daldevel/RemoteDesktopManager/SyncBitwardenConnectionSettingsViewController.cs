/*
 * Builds and runs the settings editor for a Bitwarden sync connection. LoadView lays out General,
 * Fields, Filter and Advanced tabs in code and binds most controls by key-value coding to paths
 * under connectionModel.sync. Exported properties wrap each write in a
 * WillChangeValue/DidChangeValue pair so the bound controls can follow them, and the enum setters
 * write the chosen values back into ConnectionModel.Connection.Sync. Field check boxes are read
 * from Sync.Fields when the view loads and written back as a list of exceptions in
 * OnBeforeOKClick. The filter tree stays empty until the refresh button runs RefreshFilter, which
 * signs in and lists folders, organizations and collections; OnBeforeOKClick saves the checked
 * nodes as folder, collection and organization arrays only after such a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Business;
using Core;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
using Daldevel.Images;
using Daldevel.Protocols;
using Daldevel.Utils;
using PasswordManagerAccess.Bitwarden;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Settings controller for the Bitwarden sync descriptor; Engine and ConnectionModel used
    /// throughout come from the base settings controller.
    /// </summary>
    [EditorForTypeDescriptor(typeof(BitwardenSyncDescriptor))]
    public class SyncBitwardenConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// List of host mode choices for the host popup, built on first read and reused after that;
        /// the popup's contentValues binding reads the text of each entry.
        /// </summary>
        NSArray availableBitwardenHostModes;
        [Export("availableBitwardenHostModes")]
        NSArray AvailableBitwardenHostModes
        {
            get
            {
                if (availableBitwardenHostModes == null)
                {
                    availableBitwardenHostModes = UIHelper.GetEnumValues<BitwardenHostMode>();
                }
                return availableBitwardenHostModes;
            }
        }

        /// <summary>
        /// Write side of the host popup's selectedObject binding. A null selection, or a value that
        /// is not defined in BitwardenHostMode, falls back to Cloud. The notify pair around the
        /// write lets observers of bitwardenHostMode see the change.
        /// </summary>
        [Export("bitwardenHostMode")]
        EnumValueModel BitwardenHostModeValue
        {
            set
            {
                WillChangeValue("bitwardenHostMode");
                if (value != null && Enum.IsDefined(typeof(BitwardenHostMode), value.Value))
                {
                    ConnectionModel.Connection.Sync.BitwardenHostMode = (BitwardenHostMode)value.Value;
                }
                else
                {
                    ConnectionModel.Connection.Sync.BitwardenHostMode = BitwardenHostMode.Cloud;
                }
                DidChangeValue("bitwardenHostMode");

                // Runs after the mode is stored so that the custom URL row shows only while the
                // new mode is Custom.
                SetControlStates();
            }
        }

        /// <summary>
        /// List of filter severity choices for the severity popup, built on first read and then
        /// reused, like the host mode list.
        /// </summary>
        NSArray availableBitwardenSyncFilterSeverities;
        [Export("availableBitwardenSyncFilterSeverities")]
        NSArray AvailableBitwardenSyncFilterSeverities
        {
            get
            {
                if (availableBitwardenSyncFilterSeverities == null)
                {
                    availableBitwardenSyncFilterSeverities = UIHelper.GetEnumValues<BitwardenSyncFilterSeverity>();
                }
                return availableBitwardenSyncFilterSeverities;
            }
        }

        /// <summary>
        /// Write side of the severity popup binding; a null or undefined value falls back to
        /// IndividuallyMatch.
        /// </summary>
        [Export("bitwardenSyncFilterSeverity")]
        EnumValueModel BitwardenSyncFilterSeverityValue
        {
            set
            {
                WillChangeValue("bitwardenSyncFilterSeverity");
                if (value != null && Enum.IsDefined(typeof(BitwardenSyncFilterSeverity), value.Value))
                {
                    ConnectionModel.Connection.Sync.BitwardenFilterSeverity = (BitwardenSyncFilterSeverity)value.Value;
                }
                else
                {
                    ConnectionModel.Connection.Sync.BitwardenFilterSeverity = BitwardenSyncFilterSeverity.IndividuallyMatch;
                }
                DidChangeValue("bitwardenSyncFilterSeverity");
                // The info icon's tooltip follows the stored severity: IndividuallyMatch gets the
                // either-folder-or-collection text, and any other value gets the both-must-match
                // text. LoadView sets the same tooltip once at its end, so both places must change
                // together.
                severityInfoBtn.NativeImage.ToolTip = ConnectionModel.Connection.Sync.BitwardenFilterSeverity == BitwardenSyncFilterSeverity.IndividuallyMatch
                    ? MsgResources.AccountsThatAreEitherInTheSelectedFoldersOrCollectionsWillBeReturned
                    : MsgResources.AccountsThatAreBothInTheSelectedFoldersAndCollectionsWillBeReturned;
            }
        }

        /// <summary>
        /// Bound to the hidden state of the clear-template button. LoadView sets it from
        /// TemplateID, and BrowseTemplate and ClearTemplate keep it current.
        /// </summary>
        bool hasNoTemplate;
        [Export("hasNoTemplate")]
        bool HasNoTemplate
        {
            get
            {
                return hasNoTemplate;
            }
            set
            {
                WillChangeValue("hasNoTemplate");
                hasNoTemplate = value;
                DidChangeValue("hasNoTemplate");
            }
        }

        bool syncContainers;
        [Export("syncContainers")]
        bool SyncContainers
        {
            get
            {
                return syncContainers;
            }
            set
            {
                WillChangeValue("syncContainers");
                syncContainers = value;
                DidChangeValue("syncContainers");
            }
        }

        /// <summary>
        /// This flag and the field flags after it each back one check box in the Fields list. The
        /// notify pair in each setter lets the bound NSButton follow values assigned from code,
        /// such as the defaults LoadView sets.
        /// </summary>
        bool syncDescription;
        [Export("syncDescription")]
        bool SyncDescription
        {
            get
            {
                return syncDescription;
            }
            set
            {
                WillChangeValue("syncDescription");
                syncDescription = value;
                DidChangeValue("syncDescription");
            }
        }

        bool syncHostName;
        [Export("syncHostName")]
        bool SyncHostName
        {
            get
            {
                return syncHostName;
            }
            set
            {
                WillChangeValue("syncHostName");
                syncHostName = value;
                DidChangeValue("syncHostName");
            }
        }

        bool syncOtpInfo;
        [Export("syncOtpInfo")]
        bool SyncOtpInfo
        {
            get
            {
                return syncOtpInfo;
            }
            set
            {
                WillChangeValue("syncOtpInfo");
                syncOtpInfo = value;
                DidChangeValue("syncOtpInfo");
            }
        }

        bool syncPassword;
        [Export("syncPassword")]
        bool SyncPassword
        {
            get
            {
                return syncPassword;
            }
            set
            {
                WillChangeValue("syncPassword");
                syncPassword = value;
                DidChangeValue("syncPassword");
            }
        }

        bool syncSessionName;
        [Export("syncSessionName")]
        bool SyncSessionName
        {
            get
            {
                return syncSessionName;
            }
            set
            {
                WillChangeValue("syncSessionName");
                syncSessionName = value;
                DidChangeValue("syncSessionName");
            }
        }

        /// <summary>
        /// Unlike the other field flags, this one starts false. LoadView sets it to true only when
        /// Sync.Fields holds an enabled Url entry.
        /// </summary>
        bool syncUrl;
        [Export("syncUrl")]
        bool SyncUrl
        {
            get
            {
                return syncUrl;
            }
            set
            {
                WillChangeValue("syncUrl");
                syncUrl = value;
                DidChangeValue("syncUrl");
            }
        }

        bool syncUsername;
        [Export("syncUsername")]
        bool SyncUsername
        {
            get
            {
                return syncUsername;
            }
            set
            {
                WillChangeValue("syncUsername");
                syncUsername = value;
                DidChangeValue("syncUsername");
            }
        }

        /// <summary>
        /// Controls and tree roots kept after LoadView, so handlers can later show or hide rows,
        /// switch detail tabs and read the filter tree.
        /// </summary>
        UIRow expirationMessageRow;
        UITabView fieldInfoTabView;
        UIMultiColumnListCell fieldsListCell;
        /// <summary>
        /// Set only at the end of a successful RefreshFilter. Until then, OnBeforeOKClick leaves
        /// the stored folder, collection and organization arrays untouched.
        /// </summary>
        bool filterLoaded;
        SyncBitwardenFilterSettingsViewController filterSettingsViewController;
        UIRow hostRow;
        UIRow mismatchDestinationFolderRow;
        /// <summary>
        /// Roots of the filter tree; both are null until the first successful refresh.
        /// </summary>
        FilterNode organizationNode;
        FilterNode personalNode;
        UIImageCell severityInfoBtn;
        UITextFieldCell templateField;

        /// <summary>
        /// The native-handle and coder constructors let AppKit create the controller from native
        /// code or from an archive; all constructors forward to the base unchanged.
        /// </summary>
        public SyncBitwardenConnectionSettingsViewController(NativeHandle handle)
            : base(handle)
        {
        }

        public SyncBitwardenConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public SyncBitwardenConnectionSettingsViewController(
            Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor)
            : base(engine, descriptor)
        {
        }

        public SyncBitwardenConnectionSettingsViewController(
            Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName
            , NSBundle? bundle)
            : base(engine, descriptor, nibName, bundle)
        {
        }

        /// <summary>
        /// Builds the whole tab view in code once the base view exists, wires bindings and button
        /// handlers, then runs the state updaters once. Order matters: hostRow, the two mismatch
        /// rows, templateField and severityInfoBtn must exist before the calls at the end use them.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            UITabView tabView = new UITabView(Class.Name);
            UITabViewItem generalTab = tabView.AddTab(UIResources.lblGeneral);
            UIBox box = generalTab.TabGrid.CreateBox();

            // Shared binding options that push each text edit to the model as it is typed, instead
            // of waiting for editing to end.
            BindingOptions continuouslyUpdatesValueOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

            UICheckBoxCell automaticSyncCheckBox = new UICheckBoxCell(UIResources.lblAutomaticSync, 400);
            automaticSyncCheckBox.NativeButton.Bind("value"
                , this, "self.connectionModel.sync.automaticSync");
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(200), automaticSyncCheckBox });

            UIPopUpButtonCell bitwardenHostModeCell = new UIPopUpButtonCell(200);
            // Popup bindings: content supplies the enum models, contentValues supplies their
            // display text, and selectedObject routes the user's choice to the bitwardenHostMode
            // setter.
            bitwardenHostModeCell.NativeButton.Bind("content", this, "self.availableBitwardenHostModes");
            bitwardenHostModeCell.NativeButton.Bind("contentValues", this, "self.availableBitwardenHostModes.text");
            bitwardenHostModeCell.NativeButton.Bind("selectedObject", this, "self.bitwardenHostMode");

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblHost, 200, true)
                , bitwardenHostModeCell });

            UITextFieldCell hostTextField = new UITextFieldCell();
            hostTextField.NativeTextField.Bind("value", this, "self.connectionModel.sync.bitwardenCustomUrl"
                , continuouslyUpdatesValueOptions);
            // Kept in hostRow so SetControlStates can hide it unless the host mode is Custom.
            hostRow = box.CreateStandardRow(new UICell[] { new UILabelCell(StaticResources.Url, 200, true)
                , hostTextField });

            UITextFieldCell clientIdText = new UITextFieldCell { RightPadding = 1 };
            clientIdText.NativeTextField.Bind("value", this, "self.connectionModel.sync.bitwardenClientID"
                , continuouslyUpdatesValueOptions);

            UIButtonCell infoButton = new UIButtonCell(Properties.Resources.InformationTemplate, default(UIButtonStyle));

            // Each button handler is registered through EventSubscriptionHandler with matching add
            // and remove lambdas, so the helper holds both halves of the subscription.
            EventSubscriptionHandler.RegisterEventHandler(ShowBitwardenInfo
                , (ev) => infoButton.NativeButton.Activated += ev
                , (ev) => infoButton.NativeButton.Activated -= ev);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblClientId, 200, true)
                , clientIdText, infoButton });

            UIPasswordViewCell clientSecretTextBox = new UIPasswordViewCell(Engine);
            // Both secret fields show only the reveal toggle, without the options button.
            clientSecretTextBox.NativePasswordView.ShowOptionButton = false;
            clientSecretTextBox.NativePasswordView.ShowToggleButton = true;
            clientSecretTextBox.NativePasswordView.TextField.Bind("value"
                , this, "self.connectionModel.sync.bitwardenClientSecret", continuouslyUpdatesValueOptions)
                    ;
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblClientSecret, 200, true)
                , clientSecretTextBox });

            UIPasswordViewCell passwordTextBox = new UIPasswordViewCell(Engine);
            passwordTextBox.NativePasswordView.ShowOptionButton = false;
            passwordTextBox.NativePasswordView.ShowToggleButton = true;
            passwordTextBox.NativePasswordView.TextField.Bind("value"
                , this, "self.connectionModel.sync.bitwardenPassword", continuouslyUpdatesValueOptions)
                    ;
            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblMasterPassword, 200, true)
                , passwordTextBox }
            );

            UITextFieldCell destinationGroupText = new UITextFieldCell(360);
            // The destination group is read-only text; it changes only through the folder picker
            // in BrowseFolder.
            destinationGroupText.NativeTextField.Editable = false;
            destinationGroupText.RightPadding = 1;
            destinationGroupText.NativeTextField.Bind("value", this, "self.connectionModel.sync.destinationGroup"
                , continuouslyUpdatesValueOptions)
                    ;

            UIButtonCell browseFolderBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), default(UIButtonStyle));
            EventSubscriptionHandler.RegisterEventHandler(BrowseFolder
                , (ev) => browseFolderBtn.NativeButton.Activated += ev
                , (ev) => browseFolderBtn.NativeButton.Activated -= ev);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblDestinationGroup, 200, true)
                , destinationGroupText, browseFolderBtn }
            );

            // templateField has no binding. SetTemplateText fills it with the template's name
            // rather than its ID.
            templateField = new UITextFieldCell(360);
            templateField.NativeTextField.Editable = false;
            templateField.RightPadding = 1;

            UIButtonCell browseTemplateBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), default(UIButtonStyle));
            browseTemplateBtn.RightPadding = 1;
            EventSubscriptionHandler.RegisterEventHandler(BrowseTemplate
                , (ev) => browseTemplateBtn.NativeButton.Activated += ev
                , (ev) => browseTemplateBtn.NativeButton.Activated -= ev);

            UIButtonCell clearTemplateBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate), default(UIButtonStyle));
            // The clear button is hidden while hasNoTemplate is true, that is, while TemplateID is
            // null or empty.
            clearTemplateBtn.NativeButton.Bind("hidden", this, "self.hasNoTemplate");
            EventSubscriptionHandler.RegisterEventHandler(ClearTemplate
                , (ev) => clearTemplateBtn.NativeButton.Activated += ev
                , (ev) => clearTemplateBtn.NativeButton.Activated -= ev);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblTemplate, 200, true)
                , templateField, browseTemplateBtn, clearTemplateBtn }
            );

            UITabViewItem fieldsTab = tabView.AddTab(UIResources.lblFields);
            box = fieldsTab.TabGrid.CreateBox();

            // Two columns with ids check and field. Each content row below is a dictionary that
            // uses the same keys, so renaming a column id means renaming those keys too.
            fieldsListCell = new UIMultiColumnListCell(360, 400, new (string, string, float)[] { ("check", string.Empty, 32)
                , ("field", UIResources.gbField, 328) }, true);

            List<Dictionary<string, NSObject>> content = new List<Dictionary<string, NSObject>>();
            Dictionary<string, NSObject> contentRow = new Dictionary<string, NSObject>();
            NSButton checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncSessionName");

            // Each default-on flag starts true and is cleared only when Sync.Fields holds a
            // disabled entry for that field. Example: Fields containing a SessionName entry with
            // Enabled false leaves SyncSessionName false, while an empty Fields array leaves it
            // true.
            SyncSessionName = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.SessionName && !field.Enabled)
                {
                    SyncSessionName = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(UIResources.lblSessionName));
            content.Add(contentRow);
            // A fresh dictionary for each row: calling Add again on the same dictionary would
            // throw for the repeated check and field keys, and the list holds a reference to the
            // earlier one.
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncHostName");

            SyncHostName = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.HostName && !field.Enabled)
                {
                    SyncHostName = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(UIResources.gbHostName));
            content.Add(contentRow);
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncUsername");

            SyncUsername = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.UserName && !field.Enabled)
                {
                    SyncUsername = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(UIResources.lblUserName));
            content.Add(contentRow);
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncPassword");

            SyncPassword = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.Password && !field.Enabled)
                {
                    SyncPassword = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(UIResources.lblPassword));
            content.Add(contentRow);
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncOtpInfo");

            SyncOtpInfo = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.Otp && !field.Enabled)
                {
                    SyncOtpInfo = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(BusinessResources.SyncFieldName_OTPInformation));
            content.Add(contentRow);
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncUrl");

            // URL is opt-in, so there is no default assignment before this loop and the flag stays
            // false unless an enabled Url entry is found.
            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.Url && field.Enabled)
                {
                    SyncUrl = true;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(BusinessResources.SyncFieldName_URL));
            content.Add(contentRow);
            contentRow = new Dictionary<string, NSObject>();

            checkBox = new NSButton();
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.Title = string.Empty;
            checkBox.Bind("value", this, "self.syncDescription");

            SyncDescription = true;

            foreach (SyncField field in ConnectionModel.Connection.Sync.Fields)
            {
                if (field.Field == SyncFieldName.Description && !field.Enabled)
                {
                    SyncDescription = false;
                    break;
                }
            }

            contentRow.Add("check", checkBox);
            contentRow.Add("field", new NSString(UIResources.lblDescription));
            content.Add(contentRow);
            // The row order set here fixes the indexes that SelectionIndexesChanged maps to detail
            // tabs: 0 session name, 1 host name, 2 user name, 3 password, 4 OTP, 5 URL, 6
            // description.
            fieldsListCell.SetContent(content.ToArray());
            // Watches the list selection so that each row change shows the detail tab at the same
            // index. Registration happens before fieldInfoTabView is assigned, so a callback
            // delivered at registration finds it null, and SelectionIndexesChanged checks for
            // that.
            ObservingHandler.StartObserving(fieldsListCell.NativeArrayController, "selectionIndexes"
                , NSKeyValueObservingOptions.Initial, SelectionIndexesChanged);

            NSView fieldInfoTabViewWrapper = new BaseView(Engine);

            fieldInfoTabView = new UITabView(Class.Name) ;
            // No tab strip or border, so the detail pane changes only when code selects a tab.
            fieldInfoTabView.NativeTabView.TabViewType = NSTabViewType.NSNoTabsNoBorder;

            // Detail tabs are matched to list rows only by position, so each AddTab below takes
            // the next index even when the tab has no content. Index 0 holds the session name
            // prefix and suffix.
            UITabViewItem fieldTab = fieldInfoTabView.AddTab(string.Empty);
            UIBox fieldBox = fieldTab.TabGrid.CreateBox();

            UITextFieldCell fieldText = new UITextFieldCell(200);
            fieldText.NativeTextField.Bind("value", this, "self.connectionModel.sync.sessionNamePrefix");
            fieldBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblSessionNamePrefix, 200, true)
                , fieldText });

            fieldText = new UITextFieldCell(200);
            fieldText.NativeTextField.Bind("value", this, "self.connectionModel.sync.sessionNameSuffix");
            fieldBox.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblSessionNameSuffix, 200, true)
                , fieldText }
            );

            // These two calls fill indexes 1 and 2 with empty tabs; tabItem is reassigned and
            // never read.
            UITabViewItem tabItem = fieldInfoTabView.AddTab(string.Empty);
            tabItem = fieldInfoTabView.AddTab(string.Empty);
            UITabViewItem hostnameTab = fieldInfoTabView.AddTab(string.Empty);
            UITabViewItem urlTab = fieldInfoTabView.AddTab(string.Empty);

            // This is index 5, which the URL row selects, so the note about URLs appears for that
            // row whatever the variable is called. The tab added after it becomes index 6.
            UITabViewItem descriptionTab = fieldInfoTabView.AddTab(string.Empty);
            fieldBox = descriptionTab.TabGrid.CreateBox();
            fieldBox.CreateStandardRow(new UICell[] { new UIMultiLineLabelCell(UIResources.lblTheUrlWillOnlyBeSynchronizedIfTheResultingEntryIsAWebsite, 400, 200) }
            );

            UITabViewItem otpTab = fieldInfoTabView.AddTab(string.Empty);

            fieldInfoTabView.EmbedUnder(fieldInfoTabViewWrapper);

            // The list and the detail pane share a split view whose height starts from the list's
            // minimum row height.
            UISplitCell splitCell = new UISplitCell(new NSView[] { fieldsListCell.NativeView, fieldInfoTabViewWrapper }
                , fieldsListCell.GetMinimumRowHeight(), 200, true);

            box.CreateRow(fieldsListCell.GetMinimumRowHeight(), new UICell[] { splitCell });

            UITabViewItem filterTab = tabView.AddTab(UIResources.lblFilter);
            box = filterTab.TabGrid.CreateBox();

            UIButtonCell refreshBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Refresh), false);
            EventSubscriptionHandler.RegisterEventHandler(RefreshFilter
                , (ev) => refreshBtn.NativeButton.Activated += ev
                , (ev) => refreshBtn.NativeButton.Activated -= ev);

            box.CreateStandardRow(new UICell[] { refreshBtn });

            // The filter tree lives in a child controller. RefreshFilter gives its TreeController
            // the two root nodes.
            filterSettingsViewController = new SyncBitwardenFilterSettingsViewController();
            filterSettingsViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
            box.CreateRow(420, new UICell[] { new UICustomViewCell(400, 420
                , (NSView)filterSettingsViewController.View) });

            UIPopUpButtonCell filterSeverity = new UIPopUpButtonCell(200);
            filterSeverity.NativeButton.Bind("content", this, "self.availableBitwardenSyncFilterSeverities");
            filterSeverity.NativeButton.Bind("contentValues", this, "self.availableBitwardenSyncFilterSeverities.text");
            filterSeverity.NativeButton.Bind("selectedObject", this, "self.bitwardenSyncFilterSeverity");

            // Info icon whose tooltip is set from the current severity at the end of LoadView and
            // again on each severity change.
            severityInfoBtn = new UIImageCell(Properties.Resources.InformationTemplate);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblFilterSeverity, 150, true)
                , filterSeverity, severityInfoBtn });

            UICheckBoxCell tagsCheckBox = new UICheckBoxCell(UIResources.lblCreateTagsForOrganizationsCollections);
            tagsCheckBox.NativeButton.Bind("value"
                , this, "self.connectionModel.sync.bitwardenCreateTags");
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(150), tagsCheckBox });

            UITabViewItem advancedTab = tabView.AddTab(UIResources.lblAdvanced);
            box = advancedTab.TabGrid.CreateBox();

            UICheckBoxCell silentCheckBox = new UICheckBoxCell(UIResources.lblIsSilent, 200);
            silentCheckBox.NativeButton.Bind("value", this, "self.connectionModel.sync.isSilent");
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(200), silentCheckBox });

            UICheckBoxCell verifyFolderCheckBox = new UICheckBoxCell(UIResources.lblVerifyFolderOnMismatch, 200);
            verifyFolderCheckBox.NativeButton.Bind("value"
                , this, "self.connectionModel.sync.verifyFolderOnMismatch");
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(200), verifyFolderCheckBox });

            UIPopUpButtonCell mismatchAction = new UIPopUpButtonCell(200);
            mismatchAction.NativeButton.Bind("content"
                , this, "self.connectionModel.sync.availableSyncActionEntryMismatch");
            mismatchAction.NativeButton.Bind("contentValues"
                , this, "self.connectionModel.sync.availableSyncActionEntryMismatch.text");
            mismatchAction.NativeButton.Bind("selectedObject"
                , this, "self.connectionModel.sync.entryMismatchAction");

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblActionOnEntryMismatch, 200, true)
                , mismatchAction });

            UITextFieldCell mismatchDestinationGroupText = new UITextFieldCell(360);
            mismatchDestinationGroupText.NativeTextField.Editable = false;
            mismatchDestinationGroupText.RightPadding = 1;
            mismatchDestinationGroupText.NativeTextField.Bind("value"
                , this, "self.connectionModel.sync.entryMismatchDestinationGroup", continuouslyUpdatesValueOptions)
                    ;

            UIButtonCell mismatchDestinationFolderBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), default(UIButtonStyle));
            EventSubscriptionHandler.RegisterEventHandler(BrowseFolderMismatchDestination
                , (ev) => mismatchDestinationFolderBtn.NativeButton.Activated += ev
                , (ev) => mismatchDestinationFolderBtn.NativeButton.Activated -= ev);

            // Kept so SetAdvancedTabControlStates can show this row only for the Move action.
            mismatchDestinationFolderRow = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblDestinationGroup, 200, true)
                , mismatchDestinationGroupText, mismatchDestinationFolderBtn }
            );

            UITextViewCell mismatchExpirationMessage = new UITextViewCell(90, true);
            mismatchExpirationMessage.NativeTextView.Bind("value"
                , this, "self.connectionModel.sync.entryMismatchExpirationMessage")
                    ;

            // Kept so SetAdvancedTabControlStates can show this row only for the Expire action.
            expirationMessageRow = box.CreateRow(90, new UICell[] { new UILabelCell(UIResources.lblExpirationMessage, 200, true)
                , mismatchExpirationMessage }
            );

            // The preferred size is measured from the built tab view before it is embedded in
            // View.
            View.PreferredSize = tabView.GetMinimumSize(false, true);
            tabView.EmbedUnder(View);
            // Re-evaluates the advanced rows whenever the mismatch action changes. The Initial
            // option is requested along with New.
            ObservingHandler.StartObserving(this, "self.connectionModel.sync.entryMismatchAction"
                , NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, SetAdvancedTabControlStates);
            SetControlStates();
            SetAdvancedTabControlStates();
            SetTemplateText();
            // A null or empty TemplateID counts as no template, which hides the clear button.
            HasNoTemplate = string.IsNullOrEmpty(ConnectionModel.Sync.TemplateID);
            severityInfoBtn.NativeImage.ToolTip = ConnectionModel.Connection.Sync.BitwardenFilterSeverity == BitwardenSyncFilterSeverity.IndividuallyMatch
                ? MsgResources.AccountsThatAreEitherInTheSelectedFoldersOrCollectionsWillBeReturned
                : MsgResources.AccountsThatAreBothInTheSelectedFoldersAndCollectionsWillBeReturned;
        }

        /// <summary>
        /// Called when OK is pressed. If the base returns false, this returns false and leaves Sync
        /// untouched. Otherwise it rewrites Sync.Fields and, only if the filter was loaded, the
        /// three filter arrays, then returns true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Sync.Fields keeps only departures from the defaults: one entry for each unchecked
            // default-on field and one for URL when it is checked, each carrying the flag's
            // current value. Example: unchecking Password and checking URL gives two entries,
            // Password with false and Url with true; leaving every default gives an empty array.
            List<SyncField> syncFields = new List<SyncField>();

            if (!SyncSessionName)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.SessionName, SyncMatchingField.None, SyncSessionName, false, false));
            }

            if (!SyncHostName)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.HostName, SyncMatchingField.None, SyncHostName, false, false));
            }

            if (!SyncUsername)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.UserName, SyncMatchingField.None, SyncUsername, false, false));
            }

            if (!SyncPassword)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Password, SyncMatchingField.None, SyncPassword, false, false));
            }

            if (!SyncOtpInfo)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Otp, SyncMatchingField.None, SyncOtpInfo, false, false));
            }

            if (SyncUrl)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Url, SyncMatchingField.None, SyncUrl, false, false));
            }

            if (!SyncDescription)
            {
                syncFields.Add(new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Description, SyncMatchingField.None, SyncDescription, false, false));
            }

            // Replaces the whole array, so the result holds only entries for the seven fields
            // listed on this screen.
            ConnectionModel.Connection.Sync.Fields = syncFields.ToArray();

            // Without a refresh the tree roots are null, so the stored filter arrays keep their
            // earlier values.
            if (!filterLoaded)
            {
                return true;
            }

            List<string> folders = new List<string>();
            List<string> collections = new List<string>();
            List<string> orgs = new List<string>();

            // Personal folders are saved by node name, which is the slash-swapped form
            // RefreshFilter built. They are saved whether or not the My Vault root is checked.
            foreach (FilterNode folderNode in personalNode.Children)
            {
                if (folderNode.Checked)
                {
                    folders.Add(folderNode.Name);
                }
            }

            // Organization children are told apart by CustomTag: a Collection tag saves the
            // collection ID and an Organization tag saves the organization ID. Each is saved only
            // when IsOrganizationSelected agrees, which first requires the Organization root to be
            // checked.
            foreach (FilterNode collectionNode in organizationNode.Children)
            {
                if (collectionNode.CustomTag is Collection collection)
                {
                    if (IsOrganizationSelected(collectionNode))
                    {
                        collections.Add(collection.Id);
                    }
                }
                else
                {
                    if (collectionNode.CustomTag is Organization org && IsOrganizationSelected(collectionNode))
                    {
                        orgs.Add(org.Id);
                    }
                }
            }

            // The three arrays are overwritten from the tree, so an unchecked node drops its
            // earlier stored value.
            ConnectionModel.Connection.Sync.BitwardenFolders = folders.ToArray();
            ConnectionModel.Connection.Sync.BitwardenCollectionIDs = collections.ToArray();
            ConnectionModel.Connection.Sync.BitwardenOrganizationIDs = orgs.ToArray();

            return true;
        }

        /// <summary>
        /// Asks for a group among the engine's connections. An empty or null result leaves
        /// DestinationGroup as it was.
        /// </summary>
        private void BrowseFolder(object sender, EventArgs e)
        {
            string folder = Kernel.UIService.SelectGroup(Engine, UIResources.lblFolder, string.Empty, Engine.Connections, true, false, true, ConnectionViewMode.Name);

            if (!string.IsNullOrEmpty(folder))
            {
                ConnectionModel.Sync.DestinationGroup = folder;
            }
        }

        /// <summary>
        /// Same picker as BrowseFolder, but the result goes to the mismatch destination group,
        /// which the Advanced tab shows only for the Move action.
        /// </summary>
        private void BrowseFolderMismatchDestination(object sender, EventArgs e)
        {
            string folder = Kernel.UIService.SelectGroup(Engine, UIResources.lblFolder, string.Empty, Engine.Connections, true, false, true, ConnectionViewMode.Name);

            if (!string.IsNullOrEmpty(folder))
            {
                ConnectionModel.Sync.EntryMismatchDestinationGroup = folder;
            }
        }

        /// <summary>
        /// Stores the chosen template ID, refreshes the displayed name and shows the clear button;
        /// an empty or null ID changes nothing.
        /// </summary>
        private void BrowseTemplate(object sender, EventArgs e)
        {
            string popupConnectionID = Kernel.UIService.ShowSelectTemplate(Engine, Engine.Templates, false, false, false, false).TemplateId;

            if (!string.IsNullOrEmpty(popupConnectionID))
            {
                ConnectionModel.Sync.TemplateID = popupConnectionID;

                SetTemplateText();

                HasNoTemplate = false;
            }
        }

        /// <summary>
        /// Sets TemplateID to an empty string, refreshes the displayed name through SetTemplateText
        /// and hides the clear button.
        /// </summary>
        private void ClearTemplate(object sender, EventArgs e)
        {
            ConnectionModel.Sync.TemplateID = string.Empty;

            SetTemplateText();

            HasNoTemplate = true;
        }

        /// <summary>
        /// A node counts as selected only while the Organization root is checked. The root itself
        /// is always selected in that case, and its direct children follow their own check. Deeper nodes follow the check
        /// of their ancestor that is a direct child of the root.
        /// </summary>
        private bool IsOrganizationSelected(FilterNode collectionNode)
        {
            if (!organizationNode.Checked)
            {
                return false;
            }

            // The root and its direct children are decided here: the root counts as selected, and
            // a direct child follows its own check.
            if (collectionNode == organizationNode || collectionNode.ParentNode == organizationNode)
            {
                return collectionNode == organizationNode || collectionNode.Checked;
            }

            // For deeper nodes, every ancestor up to the top is collected and the one whose parent
            // is the root decides. Example: for Y in root > OrgA > X > Y, the ancestors are X,
            // OrgA and root, and OrgA's check is returned.
            List<FilterNode> ancestorNodes = new List<FilterNode>();

            for (FilterNode parentNode = collectionNode.ParentNode; parentNode != null; parentNode = parentNode.ParentNode)
            {
                ancestorNodes.Add(parentNode);
            }

            FilterNode directParentNode = ancestorNodes.FirstOrDefault(n => n.ParentNode == organizationNode);
            // A node with no such ancestor, meaning one outside the Organization subtree, is not
            // selected.
            return directParentNode != null && directParentNode.Checked;
        }

        /// <summary>
        /// Signs in to Bitwarden and rebuilds the filter tree from the account's folders and
        /// organizations, pre-checking nodes that match the stored filter arrays. Roots are then
        /// checked from their children and handed to the child controller, and filterLoaded is
        /// raised.
        /// </summary>
        private void RefreshFilter(object sender, EventArgs e)
        {
            // Works on a clone of the connection. The stored filter arrays in clone.Sync seed the
            // checked states below.
            Connection clone = ConnectionModel.Connection.Clone();

            // If sign-in fails, the tree, filterLoaded and the child controller stay as they were.
            if (!BitwardenManager.Authenticate(clone.Sync, false))
            {
                return;
            }

            // New root nodes are built on each refresh, so nodes from an earlier refresh are not
            // carried over as children.
            personalNode = new FilterNode(UIResources.gbMyVault, ImageResources.GetSvgSmallImage("Root", ImagePaletteType.Bitwarden), personalNode);
            organizationNode = new FilterNode(UIResources.lblOrganization, ImageResources.GetSvgSmallImage("Root", ImagePaletteType.Bitwarden), organizationNode);

            List<string> folders = new List<string>();
            List<string> orgs = new List<string>();
            string[] folderArray = BitwardenManager.GetFolders();

            if (!folderArray.IsNullOrEmpty())
            {
                foreach (string folder in folderArray)
                {
                    // A null or empty folder name becomes the no-folder label, so items without a
                    // folder still get a node.
                    string currentFolder = folder;

                    if (string.IsNullOrEmpty(currentFolder))
                    {
                        currentFolder = UIResources.gbNoFolder;
                    }

                    // Swaps '/' and '\' character by character. Example: Work/Servers becomes
                    // Work\Servers, and A\B becomes A/B. The swapped text is used for the node
                    // name, as the key checked against BitwardenFolders, and for what
                    // OnBeforeOKClick saves.
                    System.Text.StringBuilder builtFolder = new System.Text.StringBuilder();

                    foreach (char c in currentFolder)
                    {
                        switch (c)
                        {
                            case '/':
                                builtFolder.Append('\\');
                                break;
                            case '\\':
                                builtFolder.Append('/');
                                break;
                            default:
                                builtFolder.Append(c);
                                break;
                        }
                    }

                    // Folders whose swapped names are equal get a single node.
                    if (folders.Contains(builtFolder.ToString()))
                    {
                        continue;
                    }

                    folders.Add(builtFolder.ToString());

                    FilterNode folderNode = new FilterNode(builtFolder.ToString(), ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Bitwarden), personalNode);
                    personalNode.AddChild(folderNode);
                    folderNode.Checked = clone.Sync.BitwardenFolders.Contains(builtFolder.ToString());
                    folderNode.CustomTag = builtFolder.ToString();
                }
            }

            Organization[] organizationArray = BitwardenManager.GetOrganizations();

            if (!organizationArray.IsNullOrEmpty())
            {
                foreach (Organization org in organizationArray)
                {
                    // Organizations are de-duplicated by name, not by ID; a later organization
                    // with a name already seen gets no node.
                    if (orgs.Contains(org.Name))
                    {
                        continue;
                    }

                    orgs.Add(org.Name);

                    // The display name swaps '/' to '\' in one direction only. The tag holds the
                    // Organization object so OnBeforeOKClick can save its ID.
                    FilterNode orgNode = new FilterNode(org.Name.Replace('/', '\\'), ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Bitwarden), organizationNode);
                    organizationNode.AddChild(orgNode);
                    orgNode.Checked = clone.Sync.BitwardenOrganizationIDs.Contains(org.Id);
                    orgNode.CustomTag = org;
                }

                // Collections are fetched only when at least one organization exists.
                Collection[] collectionArray = BitwardenManager.GetCollections();

                if (!collectionArray.IsNullOrEmpty())
                {
                    foreach (Collection collection in collectionArray)
                    {
                        // Collections are matched to an organization by ID; a collection whose
                        // OrganizationId matches none of the fetched organizations is skipped.
                        Organization parentOrg = organizationArray.FirstOrDefault(o => o.Id == collection.OrganizationId);

                        if (parentOrg == null)
                        {
                            continue;
                        }

                        if (orgs.Contains(parentOrg.Name))
                        {
                            continue;
                        }

                        orgs.Add(parentOrg.Name);

                        FilterNode orgNode = new FilterNode(parentOrg.Name.Replace('/', '\\'), ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Bitwarden), organizationNode);
                        organizationNode.AddChild(orgNode);
                        orgNode.Checked = clone.Sync.BitwardenCollectionIDs.Contains(collection.Id);
                        // A node tagged with a Collection is saved as a collection ID in
                        // OnBeforeOKClick, not as an organization ID.
                        orgNode.CustomTag = collection;
                    }
                }
            }

            // Each root is checked when any of its children is, so an earlier selection shows its
            // root ticked.
            personalNode.Checked = personalNode.Children.Any(n => n.Checked);
            organizationNode.Checked = organizationNode.Children.Any(n => n.Checked);
            // The child controller's tree gets exactly two roots, My Vault then Organization, and
            // is fully expanded.
            filterSettingsViewController.TreeController.Content = NSArray.FromObjects(new FilterNode[] { personalNode, organizationNode });
            filterSettingsViewController.TableView.ExpandAll();
            // Both flags are raised only here, at the end of a successful refresh.
            filterLoaded = true;
            filterSettingsViewController.FilterLoaded = true;
        }

        /// <summary>
        /// Shows the detail tab at the selected row's index. A negative index (no selection), an
        /// index past the last tab, or a null tab view leaves the pane unchanged.
        /// </summary>
        private void SelectionIndexesChanged()
        {
            if (fieldInfoTabView != null && fieldsListCell.NativeTable.SelectedRow >= 0 && fieldsListCell.NativeTable.SelectedRow < fieldInfoTabView.Tabs.Length)
            {
                fieldInfoTabView.SelectTab(fieldInfoTabView.Tabs[fieldsListCell.NativeTable.SelectedRow]);
            }
        }

        /// <summary>
        /// Shows the expiration message row only for Expire and the destination group row only for
        /// Move; any other action hides both.
        /// </summary>
        private void SetAdvancedTabControlStates()
        {
            switch (ConnectionModel.Connection.Sync.EntryMismatchAction)
            {
                case SyncActionEntryMismatch.Expire:
                    expirationMessageRow.Visible = true;
                    mismatchDestinationFolderRow.Visible = false;
                    break;
                case SyncActionEntryMismatch.Move:
                    expirationMessageRow.Visible = false;
                    mismatchDestinationFolderRow.Visible = true;
                    break;
                default:
                    expirationMessageRow.Visible = false;
                    mismatchDestinationFolderRow.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// The custom URL row is visible only for the Custom host mode, and is hidden for Cloud and
        /// every other mode.
        /// </summary>
        private void SetControlStates()
        {
            hostRow.Visible = ConnectionModel.Connection.Sync.BitwardenHostMode == BitwardenHostMode.Custom;
        }

        /// <summary>
        /// Runs at load and after each TemplateID change, so the read-only field shows the name
        /// that TemplateManager gives for the stored ID.
        /// </summary>
        private void SetTemplateText()
        {
            Connection template = TemplateManager.FindTemplate(Engine, ConnectionModel.Sync.TemplateID, false);
            templateField.NativeTextField.StringValue = TemplateManager.GetTemplateName(template, false);
        }

        /// <summary>
        /// Opens the help page through the system open command.
        /// </summary>
        private void ShowBitwardenInfo(object sender, EventArgs e)
        {
            ProcessManager.Start("open", "https://docs.vendor.example/rdm/kb/how-to-articles/configure-bitwarden-entry/", true, false, 0, true);
        }

        /// <summary>
        /// Tree node for the filter outline. Its exported keys give Objective-C key-value access,
        /// such as from a tree controller holding these nodes, to the check state, child list,
        /// count, leaf flag, name and icon.
        /// </summary>
        private class FilterNode : NSObject
        {
            readonly List<FilterNode> children = new List<FilterNode>();
            readonly NSImage image;
            bool checkedOn;
            string name;

            /// <summary>
            /// The parent is stored, but the node is not added to it here; callers add it through
            /// AddChild on the parent.
            /// </summary>
            public FilterNode(string name, NSImage image, FilterNode parent)
            {
                this.name = name;
                this.image = image;
                ParentNode = parent;
            }

            /// <summary>
            /// Writes notify observers so that bound check boxes follow values set in code, such as
            /// the states RefreshFilter assigns.
            /// </summary>
            [Export("checked")]
            public bool Checked
            {
                get
                {
                    return checkedOn;
                }
                set
                {
                    WillChangeValue("checked");
                    checkedOn = value;
                    DidChangeValue("checked");
                }
            }

            /// <summary>
            /// Returns a new array on each read, so callers cannot change the child list through
            /// it.
            /// </summary>
            [Export("children")]
            public FilterNode[] Children => children.ToArray();

            [Export("count")]
            public int Count => children.Count;
            /// <summary>
            /// Holds the folder string, Organization or Collection that OnBeforeOKClick tells apart
            /// by type.
            /// </summary>
            public object CustomTag { get; set; }

            /// <summary>
            /// A node with no children is a leaf.
            /// </summary>
            [Export("leaf")]
            public bool Leaf => Count == 0;

            [Export("name")]
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    WillChangeValue("name");
                    name = value;
                    DidChangeValue("name");
                }
            }

            public FilterNode ParentNode { get; set; }

            [Export("image")]
            NSImage Image
            {
                get
                {
                    return image;
                }
            }

            public void AddChild(FilterNode child)
            {
                children.Add(child);
            }
        }
    }
}
