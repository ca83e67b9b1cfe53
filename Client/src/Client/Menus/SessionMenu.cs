// ReSharper disable BuiltInTypeReferenceStyleForMemberAccess
// ReSharper disable ClassWithVirtualMembersNeverInherited.Global
// ReSharper disable MemberCanBeMadeStatic.Local
// ReSharper disable NotAccessedField.Local
// ReSharper disable MergeIntoPattern
// ReSharper disable ReplaceWithSimplePatternAndKeepParentheses
// ReSharper disable ShiftExpressionResultEqualsZero
// ReSharper disable ConditionalTernaryMissingElse
// ReSharper disable MemberCanBePrivate.Local
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Menus.BatchEdit;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Keys = System.Windows.Forms.Keys;
using KeyPressEventArgs = Gtk.KeyPressEventArgs;
using Menu = Gtk.Menu;
using Orientation = Gtk.Orientation;
using StaticResources = Daldevel.RemoteDesktopManager.Properties.StaticResources;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using ActionButton = Client.Views.Controls.ActionButton;

namespace Client.Menus
{
    /// <summary>
    /// Context menu for the connection tree, built from a GTK Builder definition. Most items are
    /// wrapped in ActionButton objects keyed to an ActionStateManager state. Three dynamic areas
    /// are rebuilt on refresh: the PAM dashboard "connect using" entries, the session tools and the
    /// add-from-template entries. Callers set the selection source with SetSource and then call
    /// RefreshAll; the constructor already does both once. The current Source, the stamps that
    /// detect changes in the dynamic lists and the time of the last full refresh are kept between
    /// calls.
    /// </summary>
    public class SessionMenu : Menu, IActionButtonDisplay
    {
        /// <summary>
        /// Fields marked Builder.Object are filled by builder.Autoconnect in the private
        /// constructor, which matches each field name to an object ID in the builder definition.
        /// They stay null until then, so nothing may read them before Autoconnect runs.
        /// </summary>
        [Builder.Object] private readonly MenuItem mnuEditConnection;
        [Builder.Object] private readonly MenuItem mnuOpenConnection;
        [Builder.Object] private readonly MenuItem mnuDeleteConnection;
        [Builder.Object] private readonly MenuItem mnuRenameConnection;
        [Builder.Object] private readonly MenuItem mnuExportSelection;

        /// <summary>
        /// The six custom clipboard items get their labels from the selected connection on every
        /// RefreshActionButtons call, and SourceChanged ellipsizes them to 50 characters.
        /// </summary>
        [Builder.Object] private readonly MenuItem mnuClipboardCustom1;
        [Builder.Object] private readonly MenuItem mnuClipboardCustom2;
        [Builder.Object] private readonly MenuItem mnuClipboardCustom3;
        [Builder.Object] private readonly MenuItem mnuClipboardCustomField1;
        [Builder.Object] private readonly MenuItem mnuClipboardCustomField2;
        [Builder.Object] private readonly MenuItem mnuClipboardCustomField3;
        [Builder.Object] private readonly MenuItem mnuConnectUsing;
        [Builder.Object] private readonly MenuItem mnuToolsGroup;
        [Builder.Object] private readonly MenuItem mnuExecute;
        [Builder.Object] private readonly MenuItem mnuUnlock;
        [Builder.Object] private readonly MenuItem mnuSaveAsTemplate;
        [Builder.Object] private readonly MenuItem mnuAddFromTemplate;
        [Builder.Object] private readonly MenuItem mnuImportSessionFromOtherApplication;
        [Builder.Object] private readonly MenuItem mnuImportFromAsbru;
        [Builder.Object] private readonly MenuItem mnuImportFromCoRD;
        [Builder.Object] private readonly MenuItem mnuImportFromPutty;
        [Builder.Object] private readonly MenuItem mnuImportFromRDCM;
        [Builder.Object] private readonly MenuItem mnuImportFromRoyalTS;
        [Builder.Object] private readonly MenuItem mnuImportFromVisionApp;
        [Builder.Object] private readonly MenuItem mnuImportRemmina;
        [Builder.Object] private readonly MenuItem mnuViewPassword;
        [Builder.Object] private readonly MenuItem mnuClipboardUserName;
        [Builder.Object] private readonly MenuItem mnuClipboardHost;
        [Builder.Object] private readonly MenuItem mnuClipboardPassword;
        [Builder.Object] private readonly MenuItem mnuClipboardDomain;
        [Builder.Object] private readonly MenuItem mnuClipboardOTP;
        [Builder.Object] private readonly MenuItem mnuView;
        [Builder.Object] private readonly MenuItem mnuDataEntryCopySerial;
        /// <summary>
        /// This item is created in code rather than taken from the builder, and the shown code does
        /// not append it to this menu. It is still wrapped in an ActionButton, so its state follows
        /// ViewCustomFieldsState, and MnuViewCustomFields exposes it.
        /// </summary>
        private readonly MenuItem mnuViewCustomFields = new MenuItem();

        /// <summary>
        /// Stamp of the dashboard connections the "connect using" submenu was last built from. Null
        /// means the submenu was never built, which makes HasPamDashboardChanges force a rebuild.
        /// </summary>
        private string dynamicPAMDashboardStamp;

        /// <summary>
        /// Stamp from ConnectionManager.CreateStamp over the tool connections last listed under
        /// mnuToolsGroup. Null forces the first build.
        /// </summary>
        private string dynamicSessionToolStamp;

        /// <summary>
        /// Separator and tool items that RefreshSessionTools added to the tools submenu. They are
        /// tracked so ClearDynamicSessionTools can remove and dispose exactly those and leave the
        /// builder-defined items in place.
        /// </summary>
        private List<MenuItem> dynamicSessionTools = new List<MenuItem>();

        /// <summary>
        /// Time of the last RefreshAll that did its work. Null means the next RefreshAll always
        /// runs, and SetSource resets it whenever the source changes.
        /// </summary>
        private DateTime? lastRefresh;

        /// <summary>
        /// Public entry point that creates a Builder through BuilderHelper and hands it to the
        /// private constructor, which does all the setup.
        /// </summary>
        public SessionMenu(IConnectionSource source) : this(source, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Menus/SessionMenu.cs"))
        {
        }

        /// <summary>
        /// Every wrapped menu item, including those taken from the batch-edit submenu.
        /// SourceChanged, RefreshActionButtons and the IActionButtonDisplay refresh walk this list
        /// in order.
        /// </summary>
        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        /// <summary>
        /// The base Menu is the builder's "SessionMenu" object, so the widget tree comes from the
        /// builder definition and this class only binds and configures it.
        /// </summary>
        private SessionMenu(IConnectionSource source, Builder builder) : base(builder.GetRawOwnedObject("SessionMenu"))
        {
            // Autoconnect must come first, because SetSource below writes labels on bound fields
            // such as mnuEditConnection, which are null before this call.
            builder.Autoconnect(this);
            // The SetText calls and SourceChanged run after translation, so the text they write
            // replaces the translated builder labels for those items.
            BuilderHelper.Translate(this);

            // Each import item's label is set by MainMenu.SetText from an application name
            // resource and a list of file extensions. An empty string is passed for the two
            // sources that have no extension listed.
            MainMenu.SetText(mnuImportFromAsbru, StaticResources.AsbruConnectionManager, ".yml");
            MainMenu.SetText(mnuImportFromCoRD, StaticResources.CoRD, "");
            MainMenu.SetText(mnuImportFromPutty, StaticResources.Putty, "");
            MainMenu.SetText(mnuImportFromRDCM, StaticResources.RDCMan, ".rdg");
            MainMenu.SetText(mnuImportFromRoyalTS, StaticResources.RoyalTS, ".rts, .rtsx, .rtsz");
            MainMenu.SetText(mnuImportFromVisionApp, StaticResources.VisionAppRemoteDesktop, ".vre, .vrd, .vrb, .rde, .csv");
            MainMenu.SetText(mnuImportRemmina, StaticResources.Remmina, ".remmina");

            // ActionButtons is still empty when SetSource runs, so its ChangeSource loop does
            // nothing and only Source and the initial labels are set. Every ActionButton created
            // below then receives that Source.
            SetSource(source);
            // The batch-edit submenu is optional in the builder definition. When it is present,
            // its own action buttons join this list so that this menu's refreshes also update
            // them.
            if (builder.GetObject("mnuBatchEdit") is MenuItem mnuBatchEdit)
            {
                var menu = new BatchEditConnectionMenu();

                mnuBatchEdit.Submenu = menu;
                ActionButtons.AddRange(menu.ActionButtons);
            }

            // Each ActionButton pairs a menu item with the ActionStateManager state that
            // SetControlState uses to update it. The second argument is false only for
            // mnuCustomOpen, mnuAdd, mnuEdit, mnuImport and mnuClipboard. One state can drive
            // several items, and those items then update together: OpenSessionState,
            // AddEntryState, ExportAllConnectionsState, NavigateToConnection and the user name,
            // password and user-name-and-password clipboard states each appear on two items.
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuUnseal"), true, Source) { ActionState = ActionStateManager.UnsealState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClose"), true, Source) { ActionState = ActionStateManager.CloseSessionState });

            ActionButtons.Add(new ActionButton(mnuOpenConnection, true, Source) { ActionState = ActionStateManager.OpenSessionState });
            ActionButtons.Add(new ActionButton(mnuView, true, Source) { ActionState = ActionStateManager.ViewState });
            ActionButtons.Add(new ActionButton(mnuViewPassword, true, Source) { ActionState = ActionStateManager.ViewPasswordState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewOTP"), true, Source) { ActionState = ActionStateManager.ViewOTPState });
            ActionButtons.Add(new ActionButton(mnuClipboardCustom1, true, Source) { ActionState = ActionStateManager.ClipboardCustom1State });
            ActionButtons.Add(new ActionButton(mnuClipboardCustom2, true, Source) { ActionState = ActionStateManager.ClipboardCustom2State });
            ActionButtons.Add(new ActionButton(mnuClipboardCustom3, true, Source) { ActionState = ActionStateManager.ClipboardCustom3State });
            ActionButtons.Add(new ActionButton(mnuClipboardCustomField1, true, Source) { ActionState = ActionStateManager.ClipboardCustomField1State });
            ActionButtons.Add(new ActionButton(mnuClipboardCustomField2, true, Source) { ActionState = ActionStateManager.ClipboardCustomField2State });
            ActionButtons.Add(new ActionButton(mnuClipboardCustomField3, true, Source) { ActionState = ActionStateManager.ClipboardCustomField3State });
            ActionButtons.Add(new ActionButton(mnuClipboardOTP, true, Source) { ActionState = ActionStateManager.ClipboardOTPState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardUserNameAndPassword"), true, Source) { ActionState = ActionStateManager.ClipboardUserNameAndPasswordState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("butNavigateToConnection"), true, Source) { ActionState = ActionStateManager.NavigateToConnection });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardCopy"), true, Source) { ActionState = ActionStateManager.ClipboardCopyState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardPaste"), true, Source) { ActionState = ActionStateManager.ClipboardPasteState });
            ActionButtons.Add(new ActionButton(mnuClipboardUserName, true, Source) { ActionState = ActionStateManager.ClipboardUserNameState });
            ActionButtons.Add(new ActionButton(mnuClipboardPassword, true, Source) { ActionState = ActionStateManager.ClipboardPasswordState });
            ActionButtons.Add(new ActionButton(mnuClipboardHost, true, Source) { ActionState = ActionStateManager.ClipboardHostState });
            ActionButtons.Add(new ActionButton(mnuClipboardDomain, true, Source) { ActionState = ActionStateManager.ClipboardDomainState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewHandbook"), true, Source) { ActionState = ActionStateManager.ViewHandbook });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewConnectionHistory"), true, Source) { ActionState = ActionStateManager.ViewConnectionHistoryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCustomOpen"), false, Source) { ActionState = ActionStateManager.OpenSessionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFullScreenConnection"), true, Source) { ActionState = ActionStateManager.OpenFullscreenState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFromTemplate"), true, Source) { ActionState = ActionStateManager.OpenFromTemplateState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenEmbeddedConnection"), true, Source) { ActionState = ActionStateManager.OpenEmbeddedState });

            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFromCredentialEntry"), true, Source) { ActionState = ActionStateManager.OpenFromCredentialEntry });

            ActionButtons.Add(new ActionButton(mnuDeleteConnection, true, Source) { ActionState = ActionStateManager.DeleteConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCloneConnection"), true, Source) { ActionState = ActionStateManager.CloneConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAdd"), false, Source) { ActionState = ActionStateManager.AddEntryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddConnection"), true, Source) { ActionState = ActionStateManager.AddConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddCredential"), true, Source) { ActionState = ActionStateManager.AddCredentialState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddDocument"), true, Source) { ActionState = ActionStateManager.AddDocumentEntryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddDataEntry"), true, Source) { ActionState = ActionStateManager.AddDataEntryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddEntry"), true, Source) { ActionState = ActionStateManager.AddEntryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddGroup"), true, Source) { ActionState = ActionStateManager.AddGroupState });
            ActionButtons.Add(new ActionButton(mnuEditConnection, true, Source) { ActionState = ActionStateManager.EditConnectionState });
            ActionButtons.Add(new ActionButton(mnuRenameConnection, true, Source) { ActionState = ActionStateManager.RenameConnectionState });
            ActionButtons.Add(new ActionButton(mnuSaveAsTemplate, true, Source) { ActionState = ActionStateManager.SaveAsTemplateState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuMove"), true, Source) { ActionState = ActionStateManager.MoveToAnotherGroupState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuStatus"), true, Source) { ActionState = ActionStateManager.StatusConnectionState });
            // Status items are wrapped as MenuItemWithImage around the raw builder object so that
            // a status icon can be attached. The archived and broken items also take their labels
            // from BusinessResources.
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuRemoveStatus")) { Image = ImageResources.RibbonStatusSmall }, true, Source) { ActionState = ActionStateManager.RemoveStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuLockedStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Locked) }, true, Source) { ActionState = ActionStateManager.LockedStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuDisabledStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Disabled) }, true, Source) { ActionState = ActionStateManager.DisabledStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuWarningStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Warning) }, true, Source) { ActionState = ActionStateManager.WarningStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuExpiredStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Expired) }, true, Source) { ActionState = ActionStateManager.ExpiredStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuArchivedStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Archived), Label = BusinessResources.ConnectionStatusBehavior_Archived }, true, Source) { ActionState = ActionStateManager.ArchivedStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuBrokenStatus")) { Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.Broken), Label = BusinessResources.ConnectionStatusBehavior_Broken }, true, Source) { ActionState = ActionStateManager.BrokenStatusConnectionState });
            ActionButtons.Add(new ActionButton(new MenuItemWithImage(builder.GetRawOwnedObject("mnuEditStatus")) { Image = ImageResources.RibbonStatusEditSmall }, true, Source) { ActionState = ActionStateManager.EditStatusConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuToolsGroup"), true, Source) { ActionState = ActionStateManager.ToolsGroupState });
            // The import items that received extension labels above are wrapped here alongside the
            // builder-only import items.
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportConnection"), true, Source) { ActionState = ActionStateManager.ImportConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportRDP"), true, Source) { ActionState = ActionStateManager.ImportRDPState });
            ActionButtons.Add(new ActionButton(mnuImportRemmina, true, Source) { ActionState = ActionStateManager.ImportRemminaState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportSSHFromConfigFile"), true, Source) { ActionState = ActionStateManager.ImportFromSSHConfigFileState });
            ActionButtons.Add(new ActionButton(mnuImportSessionFromOtherApplication, true, Source) { ActionState = ActionStateManager.ImportSessionFromOtherApplicationState });
            ActionButtons.Add(new ActionButton(mnuImportFromAsbru, true, Source) { ActionState = ActionStateManager.ImportFromAsbruState });
            ActionButtons.Add(new ActionButton(mnuImportFromRoyalTS, true, Source) { ActionState = ActionStateManager.ImportFromRoyalTSState });
            ActionButtons.Add(new ActionButton(mnuImportFromRDCM, true, Source) { ActionState = ActionStateManager.ImportFromRDCMState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportGenericCsv"), true, Source) { ActionState = ActionStateManager.ImportFromCSVState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportNetworkScan"), true, Source) { ActionState = ActionStateManager.ImportNetworkScanState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExport"), true, Source) { ActionState = ActionStateManager.ExportState });
            ActionButtons.Add(new ActionButton(mnuExportSelection, true, Source) { ActionState = ActionStateManager.ExportSelectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportRDP"), true, Source) { ActionState = ActionStateManager.ExportRDPState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportSelectionXml"), true, Source) { ActionState = ActionStateManager.ExportSelectionXmlState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportAll"), true, Source) { ActionState = ActionStateManager.ExportAllConnectionsState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportAllXml"), true, Source) { ActionState = ActionStateManager.ExportAllConnectionsState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenExternalConnection"), true, Source) { ActionState = ActionStateManager.OpenExternalState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExpandAll"), true, Source) { ActionState = ActionStateManager.ExpandAllState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCollapseAll"), true, Source) { ActionState = ActionStateManager.CollapseAllState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuProperties"), true, Source) { ActionState = ActionStateManager.PropertiesState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuFlagAsFavorite"), true, Source) { ActionState = ActionStateManager.AddToLocalFavoritesState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuUnflagFavorite"), true, Source) { ActionState = ActionStateManager.RemoveFromLocalFavoritesState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCheckIn"), true, Source) { ActionState = ActionStateManager.CheckInState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCheckOut"), true, Source) { ActionState = ActionStateManager.CheckOutState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuGrantCheckOut"), true, Source) { ActionState = ActionStateManager.GrantCheckOutState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSwitchConnectionRepository"), true, Source) { ActionState = ActionStateManager.NavigateToConnection });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCreateGroupShortcut"), true, Source) { ActionState = ActionStateManager.CreateGroupShortcutState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportSelectionMd"), true, Source) { ActionState = ActionStateManager.ExportSelectionMdState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportVaultDocumentationMd"), true, Source) { ActionState = ActionStateManager.ExportAllConnectionMdState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuDataEntryRunTypingMacroInTabPage"), true, Source) { ActionState = ActionStateManager.ExecuteMacroScriptInCurrentTabState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuDataEntryRunTypingMacroInPrevious"), true, Source) { ActionState = ActionStateManager.ExecuteMacroScriptInPreviousWindowState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuUnParent"), true, Source) { ActionState = ActionStateManager.UnParentState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuParent"), true, Source) { ActionState = ActionStateManager.ParentState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuConnect"), true, Source) { ActionState = ActionStateManager.ConnectState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCancelRequest"), true, Source) { ActionState = ActionStateManager.CancelRequestState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuApprove"), true, Source) { ActionState = ActionStateManager.ApproveState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuEdit"), false, Source) { ActionState = ActionStateManager.EditState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImport"), false, Source) { ActionState = ActionStateManager.ImportState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboard"), false, Source) { ActionState = ActionStateManager.ClipboardState });

            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardUserNameAndPassword2"), true, Source) { ActionState = ActionStateManager.ClipboardUserNameAndPasswordState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardUserName2"), true, Source) { ActionState = ActionStateManager.ClipboardUserNameState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardPassword2"), true, Source) { ActionState = ActionStateManager.ClipboardPasswordState });

            // From here on the items are wrapped with the same pattern. Order in the list only
            // matters for the order in which refreshes visit them.
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuReportAnIssue"), true, Source) { ActionState = ActionStateManager.ReportAnIssueState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSelectAndOpen"), true, Source) { ActionState = ActionStateManager.SelectAndOpenState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSelectVault"), true, Source) { ActionState = ActionStateManager.SelectConnectionVaultState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSwitchToConnectionRepository"), true, Source) { ActionState = ActionStateManager.SwitchToConnectionRepositoryState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewConnectionRecording"), true, Source) { ActionState = ActionStateManager.ViewConnectionRecordingState });

            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuPingConnection"), true, Source) { ActionState = ActionStateManager.PingConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuContinuousPingConnection"), true, Source) { ActionState = ActionStateManager.ContinuousPingConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuTraceRouteConnection"), true, Source) { ActionState = ActionStateManager.TraceRouteConnectionState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCheckIsOnline"), true, Source) { ActionState = ActionStateManager.CheckIsOnlineState });
            // The unlock item gets an ActionButton only on a development computer. Elsewhere this
            // class never refreshes it.
            if (SystemService.IsDevelopmentComputer)
            {
                ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuUnlock"), true, Source) { ActionState = ActionStateManager.UnlockConnectionState });
            }

            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuReconnect"), true, Source) { ActionState = ActionStateManager.ReconnectState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuLogOff"), true, Source) { ActionState = ActionStateManager.LogOffState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuEditConnectionOverride"), true, Source) { ActionState = ActionStateManager.EditConnectionOverrideState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuEditConnectionLocalOverride"), true, Source) { ActionState = ActionStateManager.EditConnectionLocalOverrideState });
            ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSendViaMessage"), true, Source) { ActionState = ActionStateManager.SendViaMessageState });
            ActionButtons.Add(new ActionButton(mnuDataEntryCopySerial, true, Source) { ActionState = ActionStateManager.DataEntryCopySerialState });
            ActionButtons.Add(new ActionButton(mnuViewCustomFields, true, Source) { ActionState = ActionStateManager.ViewCustomFieldsState });

            // This is the first refresh. lastRefresh is still null here, so the 250 ms throttle
            // cannot skip it.
            RefreshAll();
        }

        /// <summary>
        /// Read-only accessors that let code outside this class reach these builder-bound items
        /// directly.
        /// </summary>
        public MenuItem MnuViewPassword => mnuViewPassword;

        public MenuItem MnuClipboardPassword => mnuClipboardPassword;

        public MenuItem MnuClipboardUsername => mnuClipboardUserName;

        public MenuItem MnuClipboardHost => mnuClipboardHost;

        public MenuItem MnuClipboardDomain => mnuClipboardDomain;

        public MenuItem MnuClipboardOTP => mnuClipboardOTP;

        public MenuItem MnuClipboardCustom1 => mnuClipboardCustom1;

        public MenuItem MnuClipboardCustom2 => mnuClipboardCustom2;

        public MenuItem MnuClipboardCustom3 => mnuClipboardCustom3;

        public MenuItem MnuClipboardCustomField1 => mnuClipboardCustomField1;

        public MenuItem MnuClipboardCustomField2 => mnuClipboardCustomField2;

        public MenuItem MnuClipboardCustomField3 => mnuClipboardCustomField3;

        public MenuItem MnuView => mnuView;

        public MenuItem MnuDataEntryCopySerial => mnuDataEntryCopySerial;

        public MenuItem MnuViewCustomFields => mnuViewCustomFields;

        public IConnectionSource Source { get; private set; }

        /// <summary>
        /// True unless RegistrationManager reports limited mode.
        /// </summary>
        private bool IsNotLimitedMode => !RegistrationManager.IsLimitedMode();

        /// <summary>
        /// Ready means three things hold. Registration is ready, the connection manager is ready or
        /// offline, and either a repository other than "none" or the private vault is current.
        /// </summary>
        private bool IsReadyOrOffline => RegistrationService.IsReady() && ConnectionManager.IsReadyOrOffline() && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

        /// <summary>
        /// Replaces the selection source and reapplies the labels that depend on it. Call it before
        /// RefreshAll when the selection changes.
        /// </summary>
        public void SetSource(IConnectionSource source)
        {
            // This is a reference comparison on the interface type. A different source clears
            // lastRefresh so the next RefreshAll is not throttled; setting the same source again
            // keeps the throttle but still reruns SourceChanged.
            if (Source != source)
            {
                lastRefresh = null;
            }

            Source = source;
            SourceChanged();
        }

        /// <summary>
        /// Appends items to the parent's submenu, creating a Menu when the parent has none or has a
        /// submenu of another type. A null parent or array returns at once, and null entries are
        /// skipped.
        /// </summary>
        private static void AddSubMenu(MenuItem parent, params MenuItem[] barItems)
        {
            if (parent == null || barItems == null)
            {
                return;
            }

            if (!(parent.Submenu is Menu))
            {
                parent.Submenu = new Menu();
            }

            // After the check above, the submenu is always a Menu, so root is set for every call
            // that gets this far.
            var root = parent.Submenu as Menu;

            foreach (var newItem in barItems)
            {
                if (newItem == null)
                {
                    continue;
                }

                // GTK widgets created in code start hidden, so each appended item is shown
                // explicitly.
                root?.Append(newItem);
                newItem.Show();
            }
        }

        /// <summary>
        /// Pushes the current Source into every ActionButton and relabels the open, delete, rename,
        /// export and edit items to match the selection. Sensitivity is not changed here;
        /// RefreshActionButtons handles it.
        /// </summary>
        private void SourceChanged()
        {
            // One ConnectionControlStates snapshot supplies the selected connections and the
            // selection flags for this whole pass.
            var controlStates = new ConnectionControlStates(Source);
            var connections = controlStates.CurrentConnections;

            // Buttons are rebound first so that their later refreshes read the new source.
            ActionButtons.ForEach(button => button.ChangeSource(Source));

            // Long custom clipboard labels are cut with an ellipsis at 50 characters.
            EllipsizeToLength(mnuClipboardCustom1, 50);
            EllipsizeToLength(mnuClipboardCustom2, 50);
            EllipsizeToLength(mnuClipboardCustom3, 50);
            EllipsizeToLength(mnuClipboardCustomField1, 50);
            EllipsizeToLength(mnuClipboardCustomField2, 50);
            EllipsizeToLength(mnuClipboardCustomField3, 50);

            // When the root is selected, the plain edit label is kept even if IsGroupSelected is
            // set.
            if (controlStates.IsGroupSelected && !controlStates.IsRootSelected)
            {
                mnuEditConnection.Label = UIResources.mnuEditConnection_Group;
            }
            else
            {
                mnuEditConnection.Label = UIResources.mnuEditConnection;
            }

            // selected counts all selected connections, and selectable counts those
            // OpenedConnectionManager does not report as open. Example: selecting 4 in a group
            // with 1 already open formats the open label with 3 and the delete label with 4.
            var selected = connections.Length;
            var selectable = connections.Count(c => !OpenedConnectionManager.IsOpened(c));

            // With one or no connection selected, the group wording depends on
            // CurrentGroupConnection rather than on IsGroupSelected.
            if (selected > 1)
            {
                // For a group multi-select, open uses the selectable count and delete the full
                // count. Rename and export use fixed group wording without a count.
                if (controlStates.IsGroupSelected)
                {
                    mnuOpenConnection.Label = string.Format(UIResources.mnuOpenConnection_GroupMultiSelect, selectable);
                    mnuDeleteConnection.Label = string.Format(UIResources.mnuDeleteConnection_GroupMultiSelect, selected) + "...";
                    mnuRenameConnection.Label = UIResources.mnuRenameConnection_Group;
                    mnuExportSelection.Label = UIResources.mnuExportRDMConnection_Group + "...";
                }
                else
                {
                    // For a plain multi-select, open, delete and export are all formatted with the
                    // full selected count; open connections are not subtracted here.
                    mnuOpenConnection.Label = string.Format(UIResources.mnuOpenConnection_MultiSelect, selected);
                    mnuDeleteConnection.Label = string.Format(UIResources.mnuDeleteConnection_MultiSelect, selected) + "...";
                    mnuRenameConnection.Label = UIResources.lblRename;
                    mnuExportSelection.Label = string.Format(UIResources.mnuExportRDMConnection_MultiSelect, selected) + "...";
                }
            }
            else
            {
                // With a single selection, the open and export labels carry no count.
                mnuOpenConnection.Label = UIResources.mnuOpenConnection;
                mnuExportSelection.Label = UIResources.mnuExportRDMConnection + "...";

                if (Source.CurrentGroupConnection != null)
                {
                    mnuDeleteConnection.Label = UIResources.mnuDeleteConnection_Group + "...";
                    mnuRenameConnection.Label = UIResources.mnuRenameConnection_Group;
                }
                else
                {
                    mnuDeleteConnection.Label = UIResources.lblDelete;
                    mnuRenameConnection.Label = UIResources.lblRename;
                }
            }
        }

        /// <summary>
        /// Adds a connection built from a template. After a permission check on the current group,
        /// it may offer to add the item as a child of the selected connection; otherwise, or when
        /// the answer is No, the item is added normally. The tree is notified only when
        /// AddConnection reports success.
        /// </summary>
        private void DoAddConnection(Connection connection)
        {
            // Null means no connection was created from the template, so nothing is added.
            if (connection == null)
            {
                return;
            }

            // Permission is checked against the engine that EngineCurrencyManager returns for the
            // current group, and a refusal is shown through ShowAccessDenied.
            var security = EngineCurrencyManager.EngineOrDefault(Source.CurrentGroupConnection).Security;
            var canOpenEntryType = security.CanAdd(Source.CurrentGroupConnection);
            if (!canOpenEntryType.Result)
            {
                UIManager.ShowAccessDenied(canOpenEntryType);
                return;
            }

            // The child-or-plain choice is offered only for these entry kinds or for shared
            // templates, and only when CanAddChild allows a child under the current source. Every
            // other case falls through to the plain add at the end.
            if (ConnectionDefinitionManager.IsSessionType(connection) || ConnectionDefinitionManager.IsDataEntryType(connection) ||
                ConnectionDefinitionManager.IsContactType(connection) || ConnectionDefinitionManager.IsDocumentType(connection) ||
                ConnectionDefinitionManager.IsSessionScriptToolType(connection) || connection.SharedTemplate)
            {
                if (ActionManager.CanAddChild(Source))
                {
                    // Modifier keys pick the answer without a dialog. Ctrl+Shift gives Yes (add as
                    // child), Ctrl alone gives No (plain add), and no Ctrl gives None, which leads
                    // to the item type dialog.
                    var dialogResult = KeyboardManager.ControlPressed
                        ? KeyboardManager.ShiftPressed
                            ? System.Windows.Forms.DialogResult.Yes
                            : System.Windows.Forms.DialogResult.No
                        : System.Windows.Forms.DialogResult.None;

                    if (dialogResult == System.Windows.Forms.DialogResult.None)
                    {
                        // ShowItemTypeSelection receives the new connection and returns the user's
                        // choice as a DialogResult.
                        dialogResult = UIManager.ShowItemTypeSelection(connection);
                    }

                    // No leaves the switch and reaches the plain add, and Yes adds the item as a
                    // child and returns. Any other result, such as a cancelled dialog, returns
                    // without adding anything.
                    switch (dialogResult)
                    {
                        case System.Windows.Forms.DialogResult.No:
                            break;
                        case System.Windows.Forms.DialogResult.Yes:
                        {
                            // When the selected connection is a legacy child, the new item goes
                            // through AddSubConnection and needs no further setup.
                            if (Source.CurrentConnection.IsChildLegacy)
                            {
                                ActionManager.AddSubConnection(Source.CurrentConnection, connection, true);

                                return;
                            }

                            // The new item takes the parent's group, and its ParentID points at
                            // the top-level parent. If the selected connection is itself a child
                            // with ParentID "P", the new item also gets "P"; if it has no
                            // ParentID, the new item gets the selected connection's ID.
                            var parent = Source.CurrentConnection;
                            connection.Group = parent.Group;
                            connection.ParentID = string.IsNullOrEmpty(parent.ParentID) ? parent.ID.ToString() : parent.ParentID;

                            // The repository and the private flag come from the current UI engine,
                            // so the child is stored in the vault being shown.
                            var engine = EngineCurrencyManager.CurrentUIEngine;
                            connection.RepositoryID = engine.RepositoryID;
                            connection.IsPrivate = engine.IsPrivate;

                            ActionManager.PrepareAddConnection(Source, connection);
                            // PrepareAddConnection runs before the add so that the source can
                            // adjust the new connection first. Notification follows only on
                            // success.
                            if (ActionManager.AddConnection(connection, true).Result)
                            {
                                Source.NotifyCurrentConnectionListChanged();
                            }

                            return;
                        }
                        default:
                            return;
                    }
                }
            }

            // This is the plain add. It is used for types without the child choice, when
            // CanAddChild is false, or when the answer was No.
            if (ActionManager.AddConnection(connection, true).Result)
            {
                Source.NotifyCurrentConnectionListChanged();
            }
        }

        /// <summary>
        /// Finds the label inside a widget and limits it to length characters with an ellipsis at
        /// the end. A container is followed through its first child only, recursively, which
        /// reaches a menu item's label.
        /// </summary>
        private static void EllipsizeToLength(Widget widget, int length)
        {
            if (widget is AccelLabel label)
            {
                label.Ellipsize = Pango.EllipsizeMode.End;
                label.MaxWidthChars = length;
            }
            else if (widget is Container container)
            {
                // A container with no children is left as it is, as is any widget that is neither
                // a label nor a container.
                if (container.Children.IsNullOrEmpty())
                {
                    return;
                }

                EllipsizeToLength(container.Children[0], length);
            }
        }

        /// <summary>
        /// Adds one "connect using" entry for an account-based dashboard, whose submenu starts with
        /// a single loading placeholder. The real component items are built only when that submenu
        /// is shown, and dashboards without a DashboardConnection get no entry.
        /// </summary>
        private void LoadCyberArkPAMDashboardSubMenus(IPAMDashboard dashboard)
        {
            if (dashboard?.DashboardConnection is null)
            {
                return;
            }

            // Both the item and its submenu carry the dashboard in Tag. RefreshPamDashboards reads
            // the item's Tag to relabel and show it, and the Shown handler reads the submenu's
            // Tag.
            var connectUsingMenu = new TaggedMenuItem
            {
                Name = dashboard.MenuText,
                Label = dashboard.MenuText,
                Tag = dashboard,
                Submenu = new TaggedMenu() { Tag = dashboard }
            };
            // The placeholder gives the submenu something to open, and OnDashboardItemSubMenuShown
            // clears it on the first show.
            AddSubMenu(connectUsingMenu, new TaggedMenuItem { Label = UIResources.lblLoading + "..." });
            connectUsingMenu.Submenu.Shown += OnDashboardItemSubMenuShown;

            // The entry goes under mnuConnectUsing, whose submenu AddSubMenu creates again after
            // ClearDynamicPamDashboards has disposed it.
            AddSubMenu(mnuConnectUsing, connectUsingMenu);
        }

        /// <summary>
        /// Rebuilds the dashboard submenu each time it is shown, so the list follows the
        /// dashboard's currently selected account.
        /// </summary>
        private void OnDashboardItemSubMenuShown(object sender, EventArgs args)
        {
            if (!(sender is TaggedMenu menu))
            {
                return;
            }

            // Items are cleared before the checks, so a wrong tag or a missing account leaves an
            // empty submenu rather than stale entries.
            menu.ClearWidgets();
            if (!(menu.Tag is Views.Embedded.EmbeddedCyberArkDashboardView dashboard))
            {
                return;
            }

            if (!(dashboard.SelectedAccount is { } account))
            {
                return;
            }

            // Each item's Name holds the component type, which CyberArkComponentClick passes on.
            // The default component's label gets lblDefault appended in parentheses.
            foreach (var (componentType, displayName) in account.ConnectionComponents)
            {
                var componentMenuItem = new TaggedMenuItem
                {
                    Name = componentType,
                    Label = account.DefaultConnectionComponent == componentType ? displayName + " (" + UIResources.lblDefault + ")" : displayName,
                    Tag = dashboard
                };

                componentMenuItem.Activated += CyberArkComponentClick;

                menu.Append(componentMenuItem);
                componentMenuItem.Show();
            }
        }

        /// <summary>
        /// Builds the submenu for a BRAROVAN PAM dashboard: a Direct item, then, if gateways are
        /// available, one submenu per gateway with every non-Direct protocol.
        /// </summary>
        private void LoadBrarovanPamDashboardSubMenus(IPAMDashboard dashboard)
        {
            // A null dashboard adds nothing.
            if (dashboard == null)
            {
                return;
            }

            // This item has no Tag-bearing submenu and no Shown handler; its submenu is filled
            // right away, and AddSubMenu creates it on the first append.
            var connectUsingMenu = new TaggedMenuItem
            {
                Name = dashboard.MenuText,
                Label = dashboard.MenuText,
                Tag = dashboard
            };
            AddSubMenu(mnuConnectUsing, connectUsingMenu);

            // The Direct item carries no gateway, so BRAROVANComponentClick passes a null gateway
            // ID for it.
            var component = new TaggedMenuItem
            {
                Name = UIResources.lblDirect,
                Label = UIResources.lblDirect,
                Tag = new DVLSPAMDynamicMenu((object)dashboard as EmbeddedBRAROVANPamDashboardView, null, BRAROVANApplicationProtocol.Direct)
            };
            component.Activated += BRAROVANComponentClick;
            AddSubMenu(connectUsingMenu, component);


            // Gateway submenus are added only when the dashboard is the embedded view type and its
            // manager reports that connect-using-gateway is available. An empty gateway list also
            // stops here.
            if (!(dashboard is EmbeddedBRAROVANPamDashboardView embeddedBrarovanPamDashboardView) || !embeddedBrarovanPamDashboardView.DashboardManager.IsConnectUsingGatewayAvailable)
            {
                return;
            }

            // Gateways are sorted by name so the submenu order stays the same between rebuilds.
            var gateways = embeddedBrarovanPamDashboardView.DashboardManager.GetDaldevelGateways()
                .OrderBy(g => g.Name)
                .ToArray();

            if (gateways.IsNullOrEmpty())
            {
                return;
            }

            // Protocol labels are cached for this call, so GetEnumText runs once per protocol
            // however many gateways there are. Example: 3 gateways and 4 non-Direct protocols
            // create 12 items but compute only 4 labels.
            var protocolLabels = new Dictionary<BRAROVANApplicationProtocol, string>();

            foreach (var gateway in gateways)
            {
                var gatewayMenuItem = new MenuItem()
                {
                    Name = gateway.Name,
                    Label = gateway.Name
                };
                AddSubMenu(connectUsingMenu, gatewayMenuItem);

                // All protocol enum values except Direct are listed under each gateway, because
                // Direct already has its own item at the top.
                var protocols = Enum.GetValues(typeof(BRAROVANApplicationProtocol))
                                    .Cast<BRAROVANApplicationProtocol>()
                                    .Except(new[] { BRAROVANApplicationProtocol.Direct });

                foreach (var protocol in protocols)
                {
                    // On a cache miss, the assignment inside the conditional both stores the label
                    // and returns it.
                    var label = protocolLabels.ContainsKey(protocol)
                        ? protocolLabels[protocol]
                        : protocolLabels[protocol] = protocol.GetEnumText();

                    var menuItem = new TaggedMenuItem()
                    {
                        Name = protocol.ToString(),
                        Label = label,
                        Tag = new DVLSPAMDynamicMenu((object)dashboard as EmbeddedBRAROVANPamDashboardView, gateway, protocol)
                    };

                    menuItem.Activated += BRAROVANComponentClick;

                    AddSubMenu(gatewayMenuItem, menuItem);
                }
            }
        }

        /// <summary>
        /// True when at least one connection has a non-empty Host; null or empty input gives false.
        /// RefreshPamDashboards passes only the current connection.
        /// </summary>
        private static bool HasHost(IEnumerable<Connection> currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }

            foreach (var connection in currentConnections)
            {
                if (!string.IsNullOrEmpty(connection.Host))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the tool list needs rebuilding: always on the first call, and afterwards
        /// whenever the stamp of the given tools differs from the stored one. The new stamp is
        /// stored by RefreshSessionTools, not here.
        /// </summary>
        private bool HasSessionToolChanges(Connection[] sessionTools)
        {
            if (dynamicSessionToolStamp == null)
            {
                return true;
            }

            return dynamicSessionToolStamp != ConnectionManager.CreateStamp(sessionTools);
        }

        /// <summary>
        /// Applies the same test to the dashboard connections against dynamicPAMDashboardStamp;
        /// RefreshPamDashboards stores the new stamp.
        /// </summary>
        private bool HasPamDashboardChanges(Connection[] dashboards)
        {
            if (dynamicPAMDashboardStamp == null)
            {
                return true;
            }

            return dynamicPAMDashboardStamp != ConnectionManager.CreateStamp(dashboards);
        }

        /// <summary>
        /// Disposes the whole "connect using" submenu together with every dashboard entry in it.
        /// The next AddSubMenu call creates a fresh Menu.
        /// </summary>
        private void ClearDynamicPamDashboards()
        {
            mnuConnectUsing.Submenu?.Dispose();
            mnuConnectUsing.Submenu = null;
        }

        /// <summary>
        /// Keeps the "connect using" entries in step with the active PAM dashboards. It relabels
        /// existing entries, rebuilds them only when the set of dashboard connections has changed,
        /// and then sets visibility for the current selection.
        /// </summary>
        private void RefreshPamDashboards()
        {
            // Relabeling happens before the change check, so a renamed dashboard shows its new
            // text even when no rebuild follows.
            if (mnuConnectUsing.Submenu is Menu menu)
            {
                menu.Children?.ForEach(child =>
                {
                    if (child is TaggedMenuItem item)
                    {
                        if (item.Tag is IPAMDashboard dashboard)
                        {
                            item.Label = dashboard.MenuText;
                        }
                    }
                });
            }

            var dashboards = EmbeddedViewManager.ActivePamDashboards;

            // Change detection looks only at the dashboards' connections. A change in availability
            // alone causes no rebuild; it only changes visibility below.
            var pamDashboardChanges = HasPamDashboardChanges(dashboards.Select(d => d.DashboardConnection).ToArray());

            if (pamDashboardChanges)
            {
                ClearDynamicPamDashboards();

                dynamicPAMDashboardStamp = ConnectionManager.CreateStamp(dashboards.Select(d => d.DashboardConnection).ToArray());

                // Only the two dashboard view types handled here get entries; any other active
                // dashboard is skipped.
                foreach (var dashboard in dashboards)
                {
                    if (dashboard is EmbeddedBRAROVANPamDashboardView)
                    {
                        LoadBrarovanPamDashboardSubMenus(dashboard);
                    }
                    else if (dashboard is Views.Embedded.EmbeddedCyberArkDashboardView)
                    {
                        LoadCyberArkPAMDashboardSubMenus(dashboard);
                    }
                }
            }

            var controlStates = new ConnectionControlStates(Source);

            // The entry is visible only for a single selected session-type connection that has a
            // host, and only while at least one active dashboard is available.
            mnuConnectUsing.Visible = controlStates.IsSessionType && controlStates.IsSingle && HasHost(new[] { controlStates.CurrentConnection })
                                           && !EmbeddedViewManager.ActivePamDashboards.IsNullOrEmpty() && EmbeddedViewManager.ActivePamDashboards.Any(d => d.IsAvailable);

            // Each dashboard entry is then shown or hidden by its own IsAvailable, while children
            // without a dashboard tag keep their visibility.
            if (mnuConnectUsing.Visible && mnuConnectUsing.Submenu is Menu connectUsingSubmenu)
            {
                foreach (var childMenu in connectUsingSubmenu.Children)
                {
                    if (childMenu is TaggedMenuItem childMenuItem)
                    {
                        if (childMenuItem.Tag is IPAMDashboard pamDashboard)
                        {
                            childMenu.Visible = pamDashboard.IsAvailable;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full refresh, done in this order: button states, PAM entries, session tools including
        /// global macros, templates, then separator visibility. A call within 250 ms of the last
        /// refresh that ran is skipped.
        /// </summary>
        public void RefreshAll()
        {
            // Example: a refresh at 10.000 s sets lastRefresh, a call at 10.200 s returns at once,
            // and one at 10.300 s runs. A gap of exactly 250 ms is still skipped.
            if (lastRefresh != null)
            {
                var diff = DateTime.Now - lastRefresh;

                if (diff <= TimeSpan.FromMilliseconds(250))
                {
                    return;
                }
            }

            // The time is recorded before the work starts, so calls that arrive while this refresh
            // runs are throttled too.
            lastRefresh = DateTime.Now;

            RefreshActionButtons();
            RefreshPamDashboards();
            // RefreshSessionTools may call RefreshActionButtons a second time when the tools are
            // unchanged.
            RefreshSessionTools(true);
            RefreshTemplates();
            // Separator states are set last because the steps above change which items are
            // visible.
            WidgetUtils.SetSeparatorStates(this);
        }

        /// <summary>
        /// Interface variant that applies a ConnectionControlStates passed in by the caller to
        /// every button, instead of building a new one.
        /// </summary>
        void IActionButtonDisplay.RefreshActionButtons(ConnectionControlStates states) => ActionButtons.ForEach(button => button.SetControlState(Source, states));

        /// <summary>
        /// Applies a fresh ConnectionControlStates to every button, then sets the labels that
        /// depend on the current connection. A sealed focused connection overrides all of this.
        /// </summary>
        public void RefreshActionButtons()
        {
            var enable = this.IsReadyOrOffline && IsNotLimitedMode && (!RepositoryManager.IsLocked);

            var state = new ConnectionControlStates(Source);

            ActionButtons.ForEach(button => button.SetControlState(Source, state));

            // Custom clipboard labels come from the state, and a null text gives an empty label.
            mnuClipboardCustom1.Label = state.CustomClipboard1Text ?? string.Empty;
            mnuClipboardCustom2.Label = state.CustomClipboard2Text ?? string.Empty;
            mnuClipboardCustom3.Label = state.CustomClipboard3Text ?? string.Empty;
            // Each custom field copy item uses the connection's field title when one is set and
            // the generic resource name otherwise, prefixed by lblCopy either way.
            mnuClipboardCustomField1.Label = string.IsNullOrEmpty(state.CurrentConnection.MetaInformation.CustomField1Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField1}" : (UIResources.lblCopy + " " + state.CurrentConnection.MetaInformation.CustomField1Title);
            mnuClipboardCustomField2.Label = string.IsNullOrEmpty(state.CurrentConnection.MetaInformation.CustomField2Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField2}" : (UIResources.lblCopy + " " + state.CurrentConnection.MetaInformation.CustomField2Title);
            mnuClipboardCustomField3.Label = string.IsNullOrEmpty(state.CurrentConnection.MetaInformation.CustomField3Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField3}" : (UIResources.lblCopy + " " + state.CurrentConnection.MetaInformation.CustomField3Title);
            // The execute item is visible only when the state's connection is a session tool; a
            // null connection hides it.
            mnuExecute.Visible = state.Connection?.ConnectionType == ConnectionType.SessionTool;
            mnuSaveAsTemplate.Label = state.IsGroupSelected ? UIResources.mnuSaveAsTemplateGroup : UIResources.mnuSaveAsTemplate;

            // Nothing more is done unless there is a valid connection and the focused connection
            // is sealed.
            if (!state.HasValidConnection || state.CurrentFocusedConnection.SealState != SealState.Sealed)
            {
                return;
            }

            // This runs after SetControlState above and overrides the sensitivity the buttons just
            // received. Only items whose state is UnsealState stay sensitive.
            ActionButtons.ForEach(button => button.Widget.Sensitive = button.ActionState == ActionStateManager.UnsealState);
        }

        /// <summary>
        /// Rebuilds the add-from-template submenu from the templates the user may read. The old
        /// submenu is disposed on each call, so entries never pile up.
        /// </summary>
        private void RefreshTemplates()
        {
            var templates = TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.Read);

            var items = new List<TaggedMenuItem>();

            foreach (var template in templates)
            {
                // A template is skipped in any of these cases: it is shared and shared templates
                // are unsupported, it is not marked for use in Add, its type is unsupported by the
                // usage profile, or its type is unsupported while the global connection manager is
                // current.
                if (template.SharedTemplate && !TemplateManager.IsSharedTemplateSupported)
                {
                    continue;
                }

                if (!template.Template.UseInAdd || !UsageProfileManager.SupportType(template))
                {
                    continue;
                }

                if (GlobalConnectionManager.IsCurrent && !GlobalConnectionManager.IsConnectionTypeSupported(template))
                {
                    continue;
                }

                var descriptor = ConnectionTypeManager.GetDescriptor(template);

                // Templates of an excluded type are skipped (this version has no global hot key type to keep).
                if (descriptor != null && ConnectionManager.IsExcludedType(descriptor))
                {
                    continue;
                }


                // Tag holds the template ID as a string, which AddFromTemplateClick reads back to
                // create the connection.
                var item = new TaggedMenuItem()
                {
                    Tag = template.ID.ToString(),
                    Label = TemplateManager.GetTemplateName(template)
                };

                item.Activated += AddFromTemplateClick;
                items.Add(item);
            }

            // The new items are built before the old submenu is disposed. With no matching
            // templates, the submenu stays null.
            mnuAddFromTemplate.Submenu?.Dispose();
            mnuAddFromTemplate.Submenu = null;

            foreach (var item in items)
            {
                AddSubMenu(mnuAddFromTemplate, item);
            }
        }

        /// <summary>
        /// Rebuilds the macro and session tool entries at the end of the tools submenu and returns
        /// true after a rebuild. It returns false before all UI phases are initialized, and also
        /// when the tool list is unchanged, in which case it only refreshes the button states.
        /// </summary>
        private bool RefreshSessionTools(bool loadGlobalMacro = false)
        {
            if (!UIManager.AllPhasesInitialized)
            {
                return false;
            }

            var currentEngine = EngineCurrencyManager.CurrentUIEngine;

            // Candidate tools come from up to three engines, described in the steps below.
            var sources = new List<Connection>();

            var dataSourceMacros = EngineCurrencyManager.DataSourceEngine.MacroScriptTools;
            var privateMacros = EngineCurrencyManager.PrivateVaultEngine.MacroScriptTools;
            var globalMacros = EngineCurrencyManager.GlobalEngine.MacroScriptTools;

            var controlState = new ConnectionControlStates(Source);

            // Data source tools are added unless the selection is in an external repository.
            if (dataSourceMacros.Length != 0 && !controlState.IsExternalRepository)
            {
                sources.AddRange(dataSourceMacros);
            }

            // Private vault tools are added when the private vault is supported and either the
            // current engine is private or its data source settings allow private vault tools.
            if (PrivateConnectionManager.IsSupported() && (currentEngine.IsPrivate || (!currentEngine.IsPrivate && currentEngine.Context.DataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault)))
            {
                sources.AddRange(privateMacros);
            }

            // Global tools are added only when the caller asks for them; RefreshAll always does.
            if (loadGlobalMacro)
            {
                sources.AddRange(globalMacros);
            }

            // Only tools flagged as available in the dashboard and not being reports are listed.
            // The stamp covers this filtered array, including entries skipped below as
            // unsupported.
            var sessionTools = sources.Where(c => c.Tools.AvailableInDashboard && !SessionToolManager.IsReport(c)).ToArray();

            var sessionToolChanges = HasSessionToolChanges(sessionTools);

            if (!sessionToolChanges)
            {
                RefreshActionButtons();
                return false;
            }

            // The old entries are removed before the new stamp is stored and the new ones are
            // added.
            ClearDynamicSessionTools();

            dynamicSessionToolStamp = ConnectionManager.CreateStamp(sessionTools);


            if (!dynamicSessionTools.IsEmpty())
            {
                var menu = mnuToolsGroup.Submenu as Menu;

                foreach (var item in dynamicSessionTools)
                {
                    menu?.Remove(item);
                    item.Dispose();
                }
            }

            // A separator goes before the tools and is tracked with them, so the next clear
            // removes it as well.
            if (sessionTools != null && sessionTools.Length > 0)
            {
                var sep = new SeparatorMenuItem();

                dynamicSessionTools.Add(sep);

                AddSubMenu(mnuToolsGroup, sep);
            }

            // Tools whose connection type ConnectionTypeService does not support are left out.
            foreach (var macroScriptCon in sessionTools)
            {
                if (!ConnectionTypeService.IsSupported(macroScriptCon))
                {
                    continue;
                }

                // Each item carries its tool connection in Tag for MacroScriptToolClick.
                var item = new TaggedMenuItem() { Name = macroScriptCon.Name, Label = macroScriptCon.Name, Tag = macroScriptCon };

                item.Activated += MacroScriptToolClick;
                dynamicSessionTools.Add(item);

                AddSubMenu(mnuToolsGroup, item);
            }


            return true;
        }

        /// <summary>
        /// Removes and disposes only the tracked dynamic items, so the builder-defined tool items
        /// stay. It walks backwards so that RemoveAt does not shift indexes still to be visited.
        /// </summary>
        private void ClearDynamicSessionTools()
        {
            var menu = mnuToolsGroup.Submenu as Menu;

            for (int i = dynamicSessionTools.Count - 1; i >= 0; --i)
            {
                var item = dynamicSessionTools[i];
                dynamicSessionTools.RemoveAt(i);
                menu.Remove(item);
                item.Dispose();
            }
        }

        /// <summary>
        /// Creates a connection in the current group from the template ID stored in the item's Tag.
        /// DoAddConnection then does the permission check and the child handling.
        /// </summary>
        private void AddFromTemplateClick(object sender, EventArgs args)
        {
            var item = (TaggedMenuItem)sender;

            if (item == null)
            {
                return;
            }

            var template = ConnectionManager.CreateNewConnection(Source.CurrentGroup, item.Tag as string);

            DoAddConnection(template);
        }

        /// <summary>
        /// Runs the tool connection stored in the item's Tag against the current connection in
        /// CurrentTabPage mode. Senders that are not tagged items, or that carry no connection, are
        /// ignored.
        /// </summary>
        private void MacroScriptToolClick(object sender, EventArgs e)
        {
            if (!(sender is TaggedMenuItem item))
            {
                return;
            }

            if (!(item.Tag is Connection macro))
            {
                return;
            }

            ActionManager.ExecuteMacroScript(Source.CurrentConnection, macro, ExecuteMacroScriptMode.CurrentTabPage);
        }

        /// <summary>
        /// Connects through the account-based dashboard using the component type stored in the
        /// item's Name. Nothing happens without a tagged dashboard or when the current connection
        /// yields no host.
        /// </summary>
        private void CyberArkComponentClick(object sender, EventArgs e)
        {
            if (!(sender is TaggedMenuItem item))
            {
                return;
            }

            if (!(item.Tag is Views.Embedded.EmbeddedCyberArkDashboardView dashboard))
            {
                return;
            }

            // The null-conditional means a null Source passes a null connection to GetHost.
            var host = ConnectionTypeManager.GetHost(Source?.CurrentConnection);

            if (string.IsNullOrEmpty(host))
            {
                return;
            }

            // Variables in the host are replaced against the current connection first. The host is
            // then passed along with the dashboard's selected account, context, user name format
            // and open mode.
            CyberArkDashboardManager.ConnectPVWA(dashboard.Connection, dashboard.SelectedAccount, dashboard.Context, item.Name, dashboard.CyberArkUserNameFormat, dashboard.OpenConnectionMode, VariableManager.ReplaceVariables(host, false, true, Source?.CurrentConnection));
        }

        /// <summary>
        /// Connects through BRAROVAN PAM. Nothing happens without a manager, an account ID or
        /// sensitive-data rights. The connection opens only when the checkout process answers
        /// Checkout.
        /// </summary>
        private void BRAROVANComponentClick(object sender, EventArgs e)
        {
            if (!(sender is TaggedMenuItem item))
            {
                return;
            }

            if (!(item.Tag is DVLSPAMDynamicMenu dynamicMenu))
            {
                return;
            }

            // The Tag carries the dashboard, an optional gateway and the protocol chosen when the
            // menu was built.
            var dashboardManager = dynamicMenu.Dashboard.DashboardManager;

            if (dashboardManager == null)
            {
                return;
            }

            var account = dynamicMenu.Dashboard.CurrentAccount;

            if (account?.Id == null || account.Permissions.CanExecuteSensitiveData == false)
            {
                return;
            }
            
            // The checkout process receives the account, the dashboard user's ID (null when there
            // is no user) and the data source settings.
            var nextAction = dashboardManager.Checkout.StartCheckoutProcess(account, dashboardManager.User?.ID, dashboardManager.GetDataSourceSettings());

            if (nextAction == null || nextAction.NextAction != PamEntryAction.Checkout)
            {
                return;
            }

            // Brokering details and the PAM password are fetched for the account. A Direct item
            // has no gateway, so a null gateway ID is passed.
            var brokering = dashboardManager.GetPamAccountBrokering(account.Id.Value);
            var selectedConnection = Source?.CurrentConnection;

            PAMManager.OpenConnection(selectedConnection, dynamicMenu.Gateway?.ID, dynamicMenu.Protocol, brokering, dashboardManager.GetPamPassword(brokering.ID).FromSecureString());

            // Afterwards the embedded view whose connection ID matches the selected connection is
            // given focus.
            EmbeddedViewManager.FocusEmbeddedView(container => container.EmbeddedView.Connection.ID == selectedConnection?.ID);
        }
    }
}
