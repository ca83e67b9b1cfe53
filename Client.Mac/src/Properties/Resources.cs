// The front end names its own resources Resources (in Daldevel.RemoteDesktopManager.Properties, as its aliases say); the
// core's Daldevel.RemoteDesktopManager.Resources namespace would hide that name from the views of namespace
// Daldevel.RemoteDesktopManager, and the core's Properties.Resources from the others, so all of them are pointed here.
global using Resources = Daldevel.RemoteDesktopManager.Properties.Resources;

using AppKit;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The front end's images, nib names and texts. Images are the application's asset catalog images, looked up by name
    /// (the art is not in the first commit); a nib name's or a text's value is its own name (the texts are not in it either).
    /// </summary>
    public class Resources
    {
        private static NSImage Image(string name) => NSImage.ImageNamed(name);

        public static string ChangeMasterPasswordViewController => nameof(ChangeMasterPasswordViewController);
        public static string EditPasswordComplexityView => nameof(EditPasswordComplexityView);
        public static string LabelPasswordBoxAccountName => nameof(LabelPasswordBoxAccountName);
        public static string ConfigurationApply => nameof(ConfigurationApply);
        public static string ConnectionEntryInformationView => nameof(ConnectionEntryInformationView);
        public static string OpenCommandLine => nameof(OpenCommandLine);
        public static string ConfigurationDefaultFileName => nameof(ConfigurationDefaultFileName);
        public static string FileExtensionTRP => nameof(FileExtensionTRP);
        public static string ConfigurationDoNotApply => nameof(ConfigurationDoNotApply);
        public static string ConfigurationLicenseBeusefulUsedForRdmAddon => nameof(ConfigurationLicenseBeusefulUsedForRdmAddon);
        public static string FreEmbeddedRemoteProgramsView => nameof(FreEmbeddedRemoteProgramsView);
        public static string gbAPIKeyCredentialResolverSettings => nameof(gbAPIKeyCredentialResolverSettings);
        public static string VaultLoginViewController => nameof(VaultLoginViewController);
        public static string SelectKeeperCredentialsViewController => nameof(SelectKeeperCredentialsViewController);
        public static string WaitingForAgentViewXib => nameof(WaitingForAgentViewXib);
        public static string ConnectionHandBookHorizontalImagesViewControllerID => nameof(ConnectionHandBookHorizontalImagesViewControllerID);
        public static string NibXenServerVirtualMachines => nameof(NibXenServerVirtualMachines);
        public static string UIHostInformationInformation => nameof(UIHostInformationInformation);
        public static string UseCurrentUserName => nameof(UseCurrentUserName);
        public static string TunnelblickVPNSettingsViewController_Error => nameof(TunnelblickVPNSettingsViewController_Error);
        public static string SelectSessionTemplateToEdit => nameof(SelectSessionTemplateToEdit);
        public static string ctlSessionTool => nameof(ctlSessionTool);
        public static string UI_ConnectionType_InventoryReport => nameof(UI_ConnectionType_InventoryReport);

        /// <summary>
        /// The session recording settings page's nib.
        /// </summary>
        public static class DataSourceSettingsSessionRecordingView
        {
            public const string ID = nameof(DataSourceSettingsSessionRecordingView);
        }

        /// <summary>
        /// The Azure Key Vault settings pages' nibs.
        /// </summary>
        public static class AzureKeyVaultMyAccountSettingsView
        {
            public const string ID = nameof(AzureKeyVaultMyAccountSettingsView);
        }

        public static class AzureKeyVaultCredentialSettingsView
        {
            public const string ID = nameof(AzureKeyVaultCredentialSettingsView);
        }

        public static class Strings
        {
            public static string CustomText => nameof(CustomText);
            public static string DataSourceMessageDelete => nameof(DataSourceMessageDelete);
            public static string OptionsTabInterfaceSubTabInterfaceConfigToolbarLargeItem => nameof(OptionsTabInterfaceSubTabInterfaceConfigToolbarLargeItem);
            public static string OptionsTabInterfaceSubTabInterfaceConfigToolbarNormalItem => nameof(OptionsTabInterfaceSubTabInterfaceConfigToolbarNormalItem);
        }

        public static NSImage AdvancedTemplate => Image(nameof(AdvancedTemplate));
        public static NSImage AliasOverlaySmall => Image(nameof(AliasOverlaySmall));
        public static NSImage AllTemplate => Image(nameof(AllTemplate));
        public static NSImage ApprovedTemplate => Image(nameof(ApprovedTemplate));
        public static NSImage AttachmentTemplate => Image(nameof(AttachmentTemplate));
        public static NSImage BackupRestoreTemplate => Image(nameof(BackupRestoreTemplate));
        public static NSImage BorderedFavoriteBothOverlaySmall => Image(nameof(BorderedFavoriteBothOverlaySmall));
        public static NSImage BorderedFavoriteLocalOverlaySmall => Image(nameof(BorderedFavoriteLocalOverlaySmall));
        public static NSImage BorderedFavoriteOverlaySmall => Image(nameof(BorderedFavoriteOverlaySmall));
        public static NSImage CancelTemplate => Image(nameof(CancelTemplate));
        public static NSImage CheckInRequestTemplate => Image(nameof(CheckInRequestTemplate));
        public static NSImage CheckOutTemplate => Image(nameof(CheckOutTemplate));
        public static NSImage CleanUpTemplate => Image(nameof(CleanUpTemplate));
        public static NSImage CloneTemplate => Image(nameof(CloneTemplate));
        public static NSImage ComputerTemplate => Image(nameof(ComputerTemplate));
        public static NSImage ConnectConsoleTemplate => Image(nameof(ConnectConsoleTemplate));
        public static NSImage ConnectEmbeddedTemplate => Image(nameof(ConnectEmbeddedTemplate));
        public static NSImage ConnectTemplate => Image(nameof(ConnectTemplate));
        public static NSImage CopyDomainTemplate => Image(nameof(CopyDomainTemplate));
        public static NSImage CopyPasswordTemplate => Image(nameof(CopyPasswordTemplate));
        public static NSImage CopyTemplate => Image(nameof(CopyTemplate));
        public static NSImage CopyUserNameTemplate => Image(nameof(CopyUserNameTemplate));
        public static NSImage CreatePlayListTemplate => Image(nameof(CreatePlayListTemplate));
        public static NSImage DarkTemplate => Image(nameof(DarkTemplate));
        public static NSImage DeleteTemplate => Image(nameof(DeleteTemplate));
        public static NSImage DescriptionTemplate => Image(nameof(DescriptionTemplate));
        public static NSImage DetailsTemplate => Image(nameof(DetailsTemplate));
        public static NSImage DisconnectTemplate => Image(nameof(DisconnectTemplate));
        public static NSImage DockingClassicTemplate => Image(nameof(DockingClassicTemplate));
        public static NSImage DockingRibbonTemplate => Image(nameof(DockingRibbonTemplate));
        public static NSImage DoubleCheckTemplate => Image(nameof(DoubleCheckTemplate));
        public static NSImage DownloadTemplate => Image(nameof(DownloadTemplate));
        public static NSImage EditEntryTemplate => Image(nameof(EditEntryTemplate));
        public static NSImage EventTemplate => Image(nameof(EventTemplate));
        public static NSImage ExportDBTemplate => Image(nameof(ExportDBTemplate));
        public static NSImage ExportTemplate => Image(nameof(ExportTemplate));
        public static NSImage FavoriteOutlineTemplate => Image(nameof(FavoriteOutlineTemplate));
        public static NSImage FavoriteTemplate => Image(nameof(FavoriteTemplate));
        public static NSImage FindQuicklyTemplate => Image(nameof(FindQuicklyTemplate));
        public static NSImage GeneralTemplate => Image(nameof(GeneralTemplate));
        public static NSImage HandbookTemplate => Image(nameof(HandbookTemplate));
        public static NSImage HardwareTemplate => Image(nameof(HardwareTemplate));
        public static NSImage HiddenNavigationTemplate => Image(nameof(HiddenNavigationTemplate));
        public static NSImage ImageResizeActualTemplate => Image(nameof(ImageResizeActualTemplate));
        public static NSImage ImageSizeTemplate => Image(nameof(ImageSizeTemplate));
        public static NSImage ImageTemplate => Image(nameof(ImageTemplate));
        public static NSImage ImportDBTemplate => Image(nameof(ImportDBTemplate));
        public static NSImage ImportTemplate => Image(nameof(ImportTemplate));
        public static NSImage InformationTemplate => Image(nameof(InformationTemplate));
        public static NSImage JumpTemplate => Image(nameof(JumpTemplate));
        public static NSImage LightTemplate => Image(nameof(LightTemplate));
        public static NSImage LocalLogTemplate => Image(nameof(LocalLogTemplate));
        public static NSImage LocalSpecificTemplate => Image(nameof(LocalSpecificTemplate));
        public static NSImage LockTemplate => Image(nameof(LockTemplate));
        public static NSImage LogOffTemplate => Image(nameof(LogOffTemplate));
        public static NSImage LogsTemplate => Image(nameof(LogsTemplate));
        public static NSImage MagnifierZoomInTemplate => Image(nameof(MagnifierZoomInTemplate));
        public static NSImage MagnifierZoomOutTemplate => Image(nameof(MagnifierZoomOutTemplate));
        public static NSImage MailTemplate => Image(nameof(MailTemplate));
        public static NSImage NavAllTemplate => Image(nameof(NavAllTemplate));
        public static NSImage NavCategoryTemplate => Image(nameof(NavCategoryTemplate));
        public static NSImage NavContactTemplate => Image(nameof(NavContactTemplate));
        public static NSImage NavCredentialsTemplate => Image(nameof(NavCredentialsTemplate));
        public static NSImage NavDataEntryTemplate => Image(nameof(NavDataEntryTemplate));
        public static NSImage NavDocumentTemplate => Image(nameof(NavDocumentTemplate));
        public static NSImage NavFolderTemplate => Image(nameof(NavFolderTemplate));
        public static NSImage NavSessionTemplate => Image(nameof(NavSessionTemplate));
        public static NSImage NavSessionToolTemplate => Image(nameof(NavSessionToolTemplate));
        public static NSImage NavSyncTemplate => Image(nameof(NavSyncTemplate));
        public static NSImage NavTemplateTemplate => Image(nameof(NavTemplateTemplate));
        public static NSImage NavVPNTemplate => Image(nameof(NavVPNTemplate));
        public static NSImage NavWebTemplate => Image(nameof(NavWebTemplate));
        public static NSImage NavigationTemplate => Image(nameof(NavigationTemplate));
        public static NSImage NewTemplate => Image(nameof(NewTemplate));
        public static NSImage NoteTemplate => Image(nameof(NoteTemplate));
        public static NSImage NotificationTemplate => Image(nameof(NotificationTemplate));
        public static NSImage OpenedOutlineTemplate => Image(nameof(OpenedOutlineTemplate));
        public static NSImage OpenedTemplate => Image(nameof(OpenedTemplate));
        public static NSImage OptionsTemplate => Image(nameof(OptionsTemplate));
        public static NSImage PasswordGeneratorTemplate => Image(nameof(PasswordGeneratorTemplate));
        public static NSImage PasswordTemplate => Image(nameof(PasswordTemplate));
        public static NSImage PersonalConnectionTemplate => Image(nameof(PersonalConnectionTemplate));
        public static NSImage PlayTemplate => Image(nameof(PlayTemplate));
        public static NSImage PortGeneratorTemplate => Image(nameof(PortGeneratorTemplate));
        public static NSImage PrinterTemplate => Image(nameof(PrinterTemplate));
        public static NSImage PurchaseTemplate => Image(nameof(PurchaseTemplate));
        public static NSImage QuickConnectTemplate => Image(nameof(QuickConnectTemplate));
        public static NSImage RDP15BitsColors => Image(nameof(RDP15BitsColors));
        public static NSImage RDP16BitsColors => Image(nameof(RDP16BitsColors));
        public static NSImage RDP24BitsColors => Image(nameof(RDP24BitsColors));
        public static NSImage RDP256Colors => Image(nameof(RDP256Colors));
        public static NSImage RDP32BitsColors => Image(nameof(RDP32BitsColors));
        public static NSImage RecordTemplate => Image(nameof(RecordTemplate));
        public static NSImage RefusedTemplate => Image(nameof(RefusedTemplate));
        public static NSImage RemoteShareTemplate => Image(nameof(RemoteShareTemplate));
        public static NSImage ResetTemplate => Image(nameof(ResetTemplate));
        public static NSImage RestartTemplate => Image(nameof(RestartTemplate));
        public static NSImage RibbonNavigationTemplate => Image(nameof(RibbonNavigationTemplate));
        public static NSImage SELROVIATemplate => Image(nameof(SELROVIATemplate));
        public static NSImage SampleCloudBlueLarge => Image(nameof(SampleCloudBlueLarge));
        public static NSImage SaveTemplate => Image(nameof(SaveTemplate));
        public static NSImage ScriptTemplate => Image(nameof(ScriptTemplate));
        public static NSImage SearchTemplate => Image(nameof(SearchTemplate));
        public static NSImage SecurityTemplate => Image(nameof(SecurityTemplate));
        public static NSImage SendMessageTemplate => Image(nameof(SendMessageTemplate));
        public static NSImage ShortcutTemplate => Image(nameof(ShortcutTemplate));
        public static NSImage ShutdownTemplate => Image(nameof(ShutdownTemplate));
        public static NSImage SoftwareTemplate => Image(nameof(SoftwareTemplate));
        public static NSImage StatisticsTemplate => Image(nameof(StatisticsTemplate));
        public static NSImage StopServiceTemplate => Image(nameof(StopServiceTemplate));
        public static NSImage SuspendServiceTemplate => Image(nameof(SuspendServiceTemplate));
        public static NSImage SystemTemplate => Image(nameof(SystemTemplate));
        public static NSImage TagsTemplate => Image(nameof(TagsTemplate));
        public static NSImage TodoTemplate => Image(nameof(TodoTemplate));
        public static NSImage ToolsTemplate => Image(nameof(ToolsTemplate));
        public static NSImage TypingMacroTemplate => Image(nameof(TypingMacroTemplate));
        public static NSImage URLTemplate => Image(nameof(URLTemplate));
        public static NSImage UnlockTemplate => Image(nameof(UnlockTemplate));
        public static NSImage UpdateDocumentTemplate => Image(nameof(UpdateDocumentTemplate));
        public static NSImage UserInterfaceTemplate => Image(nameof(UserInterfaceTemplate));
        public static NSImage UserSpecificTemplate => Image(nameof(UserSpecificTemplate));
        public static NSImage VMRCTemplate => Image(nameof(VMRCTemplate));
        public static NSImage ViewTemplate => Image(nameof(ViewTemplate));
        public static NSImage WaykTemplate => Image(nameof(WaykTemplate));
        public static NSImage YosemiteTabCloseFront => Image(nameof(YosemiteTabCloseFront));
        public static NSImage YosemiteTabCloseFrontPressed => Image(nameof(YosemiteTabCloseFrontPressed));
        public static NSImage YosemiteTabCloseFrontRollover => Image(nameof(YosemiteTabCloseFrontRollover));
        public static NSImage ZoomFitFullTemplate => Image(nameof(ZoomFitFullTemplate));
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The resources under the name the views of this namespace use (it takes the place of the core's namespace of the
    /// same name here).
    /// </summary>
    public class Resources : Properties.Resources
    {
    }
}
