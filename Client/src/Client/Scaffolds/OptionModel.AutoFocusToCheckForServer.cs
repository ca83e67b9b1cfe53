/*
 * Exposes settings stored on the object in c243c40e8506061110f9ed0179cedfe3e as
 * Objective-C-visible properties of OptionModel, so Cocoa bindings and key-value observers can
 * read and edit them. Each getter reads straight through to that object and falls back to false, 0
 * or null while the field is null. String getters also turn a stored null into an empty string.
 * Each setter writes only when the new value differs, places the write between WillChangeValue and
 * DidChangeValue using the exported key, and then calls OnPropertyChanged with the C# property
 * name. Nothing is cached here, so every read reflects the current state of the shared field.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// Export registers the property with the Objective-C runtime under the key
        /// autoFocusTabContentOnSelect. That exact string must also be passed to WillChangeValue
        /// and DidChangeValue in the setter; if the strings differ, observers bound to the exported
        /// key never hear about changes.
        /// </summary>
        [Export("autoFocusTabContentOnSelect")]
        public bool AutoFocusTabContentOnSelect
        {
            // A null field makes the getter return false instead of throwing, so a reader sees an
            // unchecked default before any settings object is assigned.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabContentOnSelect; }
            // The inequality guard turns no-op writes into nothing: assigning true over a stored
            // true skips both notification styles. The assignment sits between WillChangeValue and
            // DidChangeValue because key-value observing reads the old value at the first call and
            // the new value at the second. Moving the write outside that pair would give observers
            // the wrong before or after state.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabContentOnSelect != value) { WillChangeValue("autoFocusTabContentOnSelect"); c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabContentOnSelect = value; DidChangeValue("autoFocusTabContentOnSelect"); OnPropertyChanged("AutoFocusTabContentOnSelect"); } }
        }

        /// <summary>
        /// This key differs from autoFocusTabContentOnSelect even though both start with
        /// autoFocusTab. When editing, keep the Export string, the two notification strings and the
        /// backing member name in step.
        /// </summary>
        [Export("autoFocusTabOnItemSelect")]
        public bool AutoFocusTabOnItemSelect
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabOnItemSelect; }
            // OnPropertyChanged gets the capitalised C# name, while the key-value calls use the
            // camel-case exported key. The two schemes serve different listeners, so renaming one
            // leaves the other unchanged.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabOnItemSelect != value) { WillChangeValue("autoFocusTabOnItemSelect"); c243c40e8506061110f9ed0179cedfe3e.AutoFocusTabOnItemSelect = value; DidChangeValue("autoFocusTabOnItemSelect"); OnPropertyChanged("AutoFocusTabOnItemSelect"); } }
        }

        /// <summary>
        /// Same read-through and change-guard pattern as above. Only the key and the backing member
        /// change.
        /// </summary>
        [Export("autoGoOfflineOnNetworkChange")]
        public bool AutoGoOfflineOnNetworkChange
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoGoOfflineOnNetworkChange; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoGoOfflineOnNetworkChange != value) { WillChangeValue("autoGoOfflineOnNetworkChange"); c243c40e8506061110f9ed0179cedfe3e.AutoGoOfflineOnNetworkChange = value; DidChangeValue("autoGoOfflineOnNetworkChange"); OnPropertyChanged("AutoGoOfflineOnNetworkChange"); } }
        }

        /// <summary>
        /// The bool properties from here on repeat the pattern exactly. A copied block must have
        /// all five name occurrences updated, or it will read one member and notify for another.
        /// </summary>
        [Export("autoHideWithMouseHover")]
        public bool AutoHideWithMouseHover
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoHideWithMouseHover; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoHideWithMouseHover != value) { WillChangeValue("autoHideWithMouseHover"); c243c40e8506061110f9ed0179cedfe3e.AutoHideWithMouseHover = value; DidChangeValue("autoHideWithMouseHover"); OnPropertyChanged("AutoHideWithMouseHover"); } }
        }

        /// <summary>
        /// This is the first string property, and its getter differs from the bool ones by
        /// coalescing the stored value.
        /// </summary>
        [Export("autoHotKeyInstallationPath")]
        public string AutoHotKeyInstallationPath
        {
            // There are three outcomes. A null field returns null. A settings object whose
            // AutoHotKeyInstallationPath is null returns string.Empty. Any other value passes
            // through unchanged. A caller can therefore tell "no settings object" (null) apart
            // from "path not set" ("").
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : (c243c40e8506061110f9ed0179cedfe3e.AutoHotKeyInstallationPath ?? string.Empty); }
            // The guard compares against the raw stored value, not the coalesced one the getter
            // shows. For example, if the stored value is null and the caller sets "", then "" !=
            // null is true, so the notifications fire and "" is stored, although the getter
            // returned "" both before and after. Setting null over null does nothing. String
            // inequality is ordinal, so "Abc" replacing "abc" counts as a change.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoHotKeyInstallationPath != value) { WillChangeValue("autoHotKeyInstallationPath"); c243c40e8506061110f9ed0179cedfe3e.AutoHotKeyInstallationPath = value; DidChangeValue("autoHotKeyInstallationPath"); OnPropertyChanged("AutoHotKeyInstallationPath"); } }
        }

        /// <summary>
        /// Same three-way null handling as AutoHotKeyInstallationPath.
        /// </summary>
        [Export("autoIt3InstallationPath")]
        public string AutoIt3InstallationPath
        {
            // A null field gives null, a null stored path gives string.Empty, and anything else is
            // returned as stored.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : (c243c40e8506061110f9ed0179cedfe3e.AutoIt3InstallationPath ?? string.Empty); }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoIt3InstallationPath != value) { WillChangeValue("autoIt3InstallationPath"); c243c40e8506061110f9ed0179cedfe3e.AutoIt3InstallationPath = value; DidChangeValue("autoIt3InstallationPath"); OnPropertyChanged("AutoIt3InstallationPath"); } }
        }

        /// <summary>
        /// The AutoLockOn* flags below are independent. None of their setters reads or changes
        /// another flag, so enabling one leaves the rest as stored.
        /// </summary>
        [Export("autoLockOnIdle")]
        public bool AutoLockOnIdle
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoLockOnIdle; }
            // The notification strings here must match autoLockOnIdle exactly, character for
            // character, including case.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoLockOnIdle != value) { WillChangeValue("autoLockOnIdle"); c243c40e8506061110f9ed0179cedfe3e.AutoLockOnIdle = value; DidChangeValue("autoLockOnIdle"); OnPropertyChanged("AutoLockOnIdle"); } }
        }

        [Export("autoLockOnMinimize")]
        public bool AutoLockOnMinimize
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoLockOnMinimize; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoLockOnMinimize != value) { WillChangeValue("autoLockOnMinimize"); c243c40e8506061110f9ed0179cedfe3e.AutoLockOnMinimize = value; DidChangeValue("autoLockOnMinimize"); OnPropertyChanged("AutoLockOnMinimize"); } }
        }

        [Export("autoLockOnStandby")]
        public bool AutoLockOnStandby
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoLockOnStandby; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoLockOnStandby != value) { WillChangeValue("autoLockOnStandby"); c243c40e8506061110f9ed0179cedfe3e.AutoLockOnStandby = value; DidChangeValue("autoLockOnStandby"); OnPropertyChanged("AutoLockOnStandby"); } }
        }

        [Export("autoLockOnWindowsLock")]
        public bool AutoLockOnWindowsLock
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoLockOnWindowsLock; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoLockOnWindowsLock != value) { WillChangeValue("autoLockOnWindowsLock"); c243c40e8506061110f9ed0179cedfe3e.AutoLockOnWindowsLock = value; DidChangeValue("autoLockOnWindowsLock"); OnPropertyChanged("AutoLockOnWindowsLock"); } }
        }

        /// <summary>
        /// This is the first int property: the getter falls back to 0 when the field is null.
        /// </summary>
        [Export("autoLockTimeOut")]
        public int AutoLockTimeOut
        {
            // The 0 fallback cannot be told apart from a stored 0. A caller that needs to know
            // whether a settings object exists must check that separately.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.AutoLockTimeOut; }
            // There is no range check, so any int, including zero or a negative number, is stored
            // as given and announced to both kinds of listener.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoLockTimeOut != value) { WillChangeValue("autoLockTimeOut"); c243c40e8506061110f9ed0179cedfe3e.AutoLockTimeOut = value; DidChangeValue("autoLockTimeOut"); OnPropertyChanged("AutoLockTimeOut"); } }
        }

        /// <summary>
        /// The longest key in the class appears three times in the setter. A typo in any one of
        /// them splits the Export name from the notified key.
        /// </summary>
        [Export("automaticallyOpenFileLocationAfterSessionRecording")]
        public bool AutomaticallyOpenFileLocationAfterSessionRecording
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutomaticallyOpenFileLocationAfterSessionRecording; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutomaticallyOpenFileLocationAfterSessionRecording != value) { WillChangeValue("automaticallyOpenFileLocationAfterSessionRecording"); c243c40e8506061110f9ed0179cedfe3e.AutomaticallyOpenFileLocationAfterSessionRecording = value; DidChangeValue("automaticallyOpenFileLocationAfterSessionRecording"); OnPropertyChanged("AutomaticallyOpenFileLocationAfterSessionRecording"); } }
        }

        /// <summary>
        /// The AutoRefresh* flags that follow use the plain bool pattern. Each one maps to a
        /// separately named member on the settings object.
        /// </summary>
        [Export("autoRefreshAwsVirtualMachines")]
        public bool AutoRefreshAwsVirtualMachines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshAwsVirtualMachines; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshAwsVirtualMachines != value) { WillChangeValue("autoRefreshAwsVirtualMachines"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshAwsVirtualMachines = value; DidChangeValue("autoRefreshAwsVirtualMachines"); OnPropertyChanged("AutoRefreshAwsVirtualMachines"); } }
        }

        [Export("autoRefreshHyperVVirtualMachines")]
        public bool AutoRefreshHyperVVirtualMachines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshHyperVVirtualMachines; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshHyperVVirtualMachines != value) { WillChangeValue("autoRefreshHyperVVirtualMachines"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshHyperVVirtualMachines = value; DidChangeValue("autoRefreshHyperVVirtualMachines"); OnPropertyChanged("AutoRefreshHyperVVirtualMachines"); } }
        }

        /// <summary>
        /// This is an int property in the middle of the bool AutoRefresh* group. It has the same 0
        /// fallback and no range check as AutoLockTimeOut.
        /// </summary>
        [Export("autoRefreshStateInterval")]
        public int AutoRefreshStateInterval
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshStateInterval; }
            // An int compares by value, so setting 30 over 30 returns without notifying. Setting
            // 31 notifies once through key-value observing and once through OnPropertyChanged.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshStateInterval != value) { WillChangeValue("autoRefreshStateInterval"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshStateInterval = value; DidChangeValue("autoRefreshStateInterval"); OnPropertyChanged("AutoRefreshStateInterval"); } }
        }

        [Export("autoRefreshTerminalSessions")]
        public bool AutoRefreshTerminalSessions
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTerminalSessions; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTerminalSessions != value) { WillChangeValue("autoRefreshTerminalSessions"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTerminalSessions = value; DidChangeValue("autoRefreshTerminalSessions"); OnPropertyChanged("AutoRefreshTerminalSessions"); } }
        }

        [Export("autoRefreshTodo")]
        public bool AutoRefreshTodo
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTodo; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTodo != value) { WillChangeValue("autoRefreshTodo"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshTodo = value; DidChangeValue("autoRefreshTodo"); OnPropertyChanged("AutoRefreshTodo"); } }
        }

        [Export("autoRefreshVMwareHostSystem")]
        public bool AutoRefreshVMwareHostSystem
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshVMwareHostSystem; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshVMwareHostSystem != value) { WillChangeValue("autoRefreshVMwareHostSystem"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshVMwareHostSystem = value; DidChangeValue("autoRefreshVMwareHostSystem"); OnPropertyChanged("AutoRefreshVMwareHostSystem"); } }
        }

        [Export("autoRefreshWaykDenMachines")]
        public bool AutoRefreshWaykDenMachines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshWaykDenMachines; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshWaykDenMachines != value) { WillChangeValue("autoRefreshWaykDenMachines"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshWaykDenMachines = value; DidChangeValue("autoRefreshWaykDenMachines"); OnPropertyChanged("AutoRefreshWaykDenMachines"); } }
        }

        [Export("autoRefreshXenServerVirtualMachines")]
        public bool AutoRefreshXenServerVirtualMachines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRefreshXenServerVirtualMachines; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRefreshXenServerVirtualMachines != value) { WillChangeValue("autoRefreshXenServerVirtualMachines"); c243c40e8506061110f9ed0179cedfe3e.AutoRefreshXenServerVirtualMachines = value; DidChangeValue("autoRefreshXenServerVirtualMachines"); OnPropertyChanged("AutoRefreshXenServerVirtualMachines"); } }
        }

        /// <summary>
        /// The name uses SSH in capitals, and the Export key keeps that casing
        /// ("autoRegisterSSHFingerprint"). Observers must use this exact spelling.
        /// </summary>
        [Export("autoRegisterSSHFingerprint")]
        public bool AutoRegisterSSHFingerprint
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoRegisterSSHFingerprint; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoRegisterSSHFingerprint != value) { WillChangeValue("autoRegisterSSHFingerprint"); c243c40e8506061110f9ed0179cedfe3e.AutoRegisterSSHFingerprint = value; DidChangeValue("autoRegisterSSHFingerprint"); OnPropertyChanged("AutoRegisterSSHFingerprint"); } }
        }

        [Export("autoSelectQuickConnectText")]
        public bool AutoSelectQuickConnectText
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.AutoSelectQuickConnectText; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoSelectQuickConnectText != value) { WillChangeValue("autoSelectQuickConnectText"); c243c40e8506061110f9ed0179cedfe3e.AutoSelectQuickConnectText = value; DidChangeValue("autoSelectQuickConnectText"); OnPropertyChanged("AutoSelectQuickConnectText"); } }
        }

        /// <summary>
        /// This is the last string property. Its getter maps null the same way as the installation
        /// paths.
        /// </summary>
        [Export("autoUpdateSuffix")]
        public string AutoUpdateSuffix
        {
            // A null field gives null, a null stored suffix gives string.Empty, and any other
            // value is returned unchanged.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? null : (c243c40e8506061110f9ed0179cedfe3e.AutoUpdateSuffix ?? string.Empty); }
            // As with the paths, the setter compares the raw stored string, so replacing a stored
            // null with "" still raises both notifications.
            set { if (c243c40e8506061110f9ed0179cedfe3e.AutoUpdateSuffix != value) { WillChangeValue("autoUpdateSuffix"); c243c40e8506061110f9ed0179cedfe3e.AutoUpdateSuffix = value; DidChangeValue("autoUpdateSuffix"); OnPropertyChanged("AutoUpdateSuffix"); } }
        }

        /// <summary>
        /// Another int with a 0 fallback when the field is null. Values are stored without bounds.
        /// </summary>
        [Export("batchOpenWaitInterval")]
        public int BatchOpenWaitInterval
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? 0 : c243c40e8506061110f9ed0179cedfe3e.BatchOpenWaitInterval; }
            // Because the guard uses !=, setting the current interval again is silent. Only a
            // differing number raises notifications and reaches the settings object.
            set { if (c243c40e8506061110f9ed0179cedfe3e.BatchOpenWaitInterval != value) { WillChangeValue("batchOpenWaitInterval"); c243c40e8506061110f9ed0179cedfe3e.BatchOpenWaitInterval = value; DidChangeValue("batchOpenWaitInterval"); OnPropertyChanged("BatchOpenWaitInterval"); } }
        }

        /// <summary>
        /// The bool properties from here to the end follow the original pattern with no special
        /// cases.
        /// </summary>
        [Export("boldSelectedTab")]
        public bool BoldSelectedTab
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.BoldSelectedTab; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.BoldSelectedTab != value) { WillChangeValue("boldSelectedTab"); c243c40e8506061110f9ed0179cedfe3e.BoldSelectedTab = value; DidChangeValue("boldSelectedTab"); OnPropertyChanged("BoldSelectedTab"); } }
        }

        [Export("broadcastCopyMessage")]
        public bool BroadcastCopyMessage
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.BroadcastCopyMessage; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.BroadcastCopyMessage != value) { WillChangeValue("broadcastCopyMessage"); c243c40e8506061110f9ed0179cedfe3e.BroadcastCopyMessage = value; DidChangeValue("broadcastCopyMessage"); OnPropertyChanged("BroadcastCopyMessage"); } }
        }

        [Export("capitalizeRibbonTitles")]
        public bool CapitalizeRibbonTitles
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.CapitalizeRibbonTitles; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.CapitalizeRibbonTitles != value) { WillChangeValue("capitalizeRibbonTitles"); c243c40e8506061110f9ed0179cedfe3e.CapitalizeRibbonTitles = value; DidChangeValue("capitalizeRibbonTitles"); OnPropertyChanged("CapitalizeRibbonTitles"); } }
        }

        [Export("caseSensitiveFilter")]
        public bool CaseSensitiveFilter
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.CaseSensitiveFilter; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.CaseSensitiveFilter != value) { WillChangeValue("caseSensitiveFilter"); c243c40e8506061110f9ed0179cedfe3e.CaseSensitiveFilter = value; DidChangeValue("caseSensitiveFilter"); OnPropertyChanged("CaseSensitiveFilter"); } }
        }

        /// <summary>
        /// The repeated "Checked" in the name is part of both the C# member name and the exported
        /// key, and both spellings must stay in step.
        /// </summary>
        [Export("checkCheckedOutConnectionOnClose")]
        public bool CheckCheckedOutConnectionOnClose
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.CheckCheckedOutConnectionOnClose; }
            set { if (c243c40e8506061110f9ed0179cedfe3e.CheckCheckedOutConnectionOnClose != value) { WillChangeValue("checkCheckedOutConnectionOnClose"); c243c40e8506061110f9ed0179cedfe3e.CheckCheckedOutConnectionOnClose = value; DidChangeValue("checkCheckedOutConnectionOnClose"); OnPropertyChanged("CheckCheckedOutConnectionOnClose"); } }
        }

        /// <summary>
        /// CheckForServerAvailability follows the same pattern as the earlier bool properties.
        /// </summary>
        [Export("checkForServerAvailability")]
        public bool CheckForServerAvailability
        {
            // The getter returns false while the field is null.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailability; }
            // When adding a property, copy this form: null-fallback getter; guarded setter with
            // WillChangeValue, write, DidChangeValue, then OnPropertyChanged. Reordering these
            // steps breaks the before and after values that observers see.
            set { if (c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailability != value) { WillChangeValue("checkForServerAvailability"); c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailability = value; DidChangeValue("checkForServerAvailability"); OnPropertyChanged("CheckForServerAvailability"); } }
        }
    }
}
