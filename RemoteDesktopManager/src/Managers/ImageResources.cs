using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The program's images, by SVG name (SvgNames) or by resource name. The art itself is not
    /// part of this source: each image is a placeholder that carries its name and size for the
    /// front end, and the raw SVG is a blank one of the same size.
    /// </summary>
    public static class ImageResources
    {
        public const int SmallSize = 16;
        public const int LargeSize = 32;
        public const int MediumSize = 24;
        public const int XLargeSize = 48;

        public static Image GetSvgSmallImage(string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None, ImageEffect effect = ImageEffect.None, int? deviceDpi = null)
        {
            return GetSvgImage(svgName, imagePaletteType, SmallSize);
        }

        /// <summary>
        /// The palette named by a text (a resource's value): the ImagePaletteType of that name, None
        /// when the text names none.
        /// </summary>
        public static Image GetSvgSmallImage(string svgName, string imagePaletteName, ImageEffect effect = ImageEffect.None)
        {
            return GetSvgSmallImage(svgName, System.Enum.TryParse(imagePaletteName, out ImagePaletteType imagePaletteType) ? imagePaletteType : ImagePaletteType.None, effect);
        }

        public static Image GetSvgSmallImage(string svgName, Color color)
        {
            return GetSvgImage(svgName, color, SmallSize);
        }

        public static Image GetSvgLargeImage(string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None, ImageEffect imageEffect = ImageEffect.None, int? deviceDpi = null)
        {
            return GetSvgImage(svgName, imagePaletteType, LargeSize);
        }

        public static Image GetSvgMediumImage(string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None, ImageEffect imageEffect = ImageEffect.None, int? deviceDpi = null)
        {
            return GetSvgImage(svgName, imagePaletteType, MediumSize);
        }

        public static Image GetSvgXLargeImage(string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None, ImageEffect imageEffect = ImageEffect.None, int? deviceDpi = null)
        {
            return GetSvgImage(svgName, imagePaletteType, XLargeSize);
        }

        public static Image GetSvgImage(string svgName, ImagePaletteType imagePaletteType, int size)
        {
            return new Image(svgName, size);
        }

        public static Image GetSvgImage(string svgName, Color color, int size)
        {
            return new Image(svgName, size);
        }

        /// <summary>
        /// The art of this name at small size. subType names a variant of a connection type's art;
        /// no variant has art of its own here.
        /// </summary>
        public static Image GetSmallImage(string name, string subType = null)
        {
            return new Image(name, SmallSize);
        }

        public static Image GetMediumImage(string name, string subType = null)
        {
            return new Image(name, MediumSize);
        }

        public static Image GetLargeImage(string name, string subType = null)
        {
            return new Image(name, LargeSize);
        }

        /// <summary>
        /// The art that heads a section of a settings view, at large size.
        /// </summary>
        public static Image GetSectionImage(string svgName, ImageEffect imageEffect = ImageEffect.None)
        {
            return GetSvgLargeImage(svgName, ImagePaletteType.None, imageEffect);
        }

        /// <summary>
        /// The small navigation art of this name (NavAllSmall, NavDocumentSmall, ...).
        /// </summary>
        public static Image GetNavImage(string name)
        {
            return Named("Nav" + name + "Small");
        }

        public static Image GetRibbonSmall(string svgName)
        {
            return GetSvgSmallImage(svgName);
        }

        public static Image GetRibbonLarge(string svgName)
        {
            return GetSvgLargeImage(svgName);
        }

        public static string GetSvgRaw(string svgName, ImagePaletteType imagePaletteType = ImagePaletteType.None)
        {
            return BlankSvg(svgName);
        }

        public static string GetSvgRaw(string svgName, Color color)
        {
            return BlankSvg(svgName);
        }

        public static string GetSvgRaw(string svgName, string color, string cssClass = null)
        {
            return BlankSvg(svgName);
        }

        public static string GetCustomSvgRaw(string svgName, ImagePaletteType imagePaletteType)
        {
            return BlankSvg(svgName);
        }

        public static string GetCustomSvgRaw(string svgName, string color)
        {
            return BlankSvg(svgName);
        }

        private static string BlankSvg(string svgName)
        {
            return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{SmallSize}\" height=\"{SmallSize}\" data-name=\"{svgName}\"/>";
        }

        private static Image Named(string name)
        {
            return new Image(name, name.EndsWith("Small") ? SmallSize : LargeSize);
        }

        public static Image ApplicationKeepassLarge => Named(nameof(ApplicationKeepassLarge));
        public static Image ApplicationLarge => Named(nameof(ApplicationLarge));
        public static Image ApplicationRDMLarge => Named(nameof(ApplicationRDMLarge));
        public static Image ApplicationSmall => Named(nameof(ApplicationSmall));
        public static Image ApplicationVaultLarge => Named(nameof(ApplicationVaultLarge));
        public static Image Blank => Named(nameof(Blank));
        public static Image CheckOutGreenOverlaySmall => Named(nameof(CheckOutGreenOverlaySmall));
        public static Image CheckOutRedOverlaySmall => Named(nameof(CheckOutRedOverlaySmall));
        public static Image Clipboard => Named(nameof(Clipboard));
        public static Image ContactCustomerLarge => Named(nameof(ContactCustomerLarge));
        public static Image ContactDefaultLarge => Named(nameof(ContactDefaultLarge));
        public static Image CredentialAuthAnvilPasswordServerLarge => Named(nameof(CredentialAuthAnvilPasswordServerLarge));
        public static Image CredentialBitwardenLarge => Named(nameof(CredentialBitwardenLarge));
        public static Image CredentialCyberArkAimLarge => Named(nameof(CredentialCyberArkAimLarge));
        public static Image CredentialCyberArkLarge => Named(nameof(CredentialCyberArkLarge));
        public static Image CredentialCyberArkSmall => Named(nameof(CredentialCyberArkSmall));
        public static Image CredentialDPSLarge => Named(nameof(CredentialDPSLarge));
        public static Image CredentialDefaultSmall => Named(nameof(CredentialDefaultSmall));
        public static Image CredentialHubLarge => Named(nameof(CredentialHubLarge));
        public static Image CredentialHubPersonalLarge => Named(nameof(CredentialHubPersonalLarge));
        public static Image CredentialKasperskyLarge => Named(nameof(CredentialKasperskyLarge));
        public static Image CredentialKeepassLarge => Named(nameof(CredentialKeepassLarge));
        public static Image CredentialKeeperLarge => Named(nameof(CredentialKeeperLarge));
        public static Image CredentialKeeperSmall => Named(nameof(CredentialKeeperSmall));
        public static Image CredentialLastPassLarge => Named(nameof(CredentialLastPassLarge));
        public static Image CredentialOTPLarge => Named(nameof(CredentialOTPLarge));
        public static Image CredentialOnePasswordLarge => Named(nameof(CredentialOnePasswordLarge));
        public static Image CredentialPAMSmall => Named(nameof(CredentialPAMSmall));
        public static Image CredentialPMProLarge => Named(nameof(CredentialPMProLarge));
        public static Image CredentialPMProSmall => Named(nameof(CredentialPMProSmall));
        public static Image CredentialPassPortalLarge => Named(nameof(CredentialPassPortalLarge));
        public static Image CredentialPasswordBoxLarge => Named(nameof(CredentialPasswordBoxLarge));
        public static Image CredentialPasswordBoxSmall => Named(nameof(CredentialPasswordBoxSmall));
        public static Image CredentialPasswordSafeLarge => Named(nameof(CredentialPasswordSafeLarge));
        public static Image CredentialPasswordstateLarge => Named(nameof(CredentialPasswordstateLarge));
        public static Image CredentialPasswordstateSmall => Named(nameof(CredentialPasswordstateSmall));
        public static Image CredentialPleasantPasswordServerLarge => Named(nameof(CredentialPleasantPasswordServerLarge));
        public static Image CredentialPrivateKeyLarge => Named(nameof(CredentialPrivateKeyLarge));
        public static Image CredentialPrivilegedAccountSmall => Named(nameof(CredentialPrivilegedAccountSmall));
        public static Image CredentialSecretServerLarge => Named(nameof(CredentialSecretServerLarge));
        public static Image CredentialSecretServerSmall => Named(nameof(CredentialSecretServerSmall));
        public static Image CredentialTeampassLarge => Named(nameof(CredentialTeampassLarge));
        public static Image CredentialTeampassSmall => Named(nameof(CredentialTeampassSmall));
        public static Image CredentialZohoVaultLarge => Named(nameof(CredentialZohoVaultLarge));
        public static Image DashboardApplicationLarge => Named(nameof(DashboardApplicationLarge));
        public static Image DashboardAttachmentSmall => Named(nameof(DashboardAttachmentSmall));
        public static Image DashboardAzureKeyVaultLarge => Named(nameof(DashboardAzureKeyVaultLarge));
        public static Image DashboardAzureMFALarge => Named(nameof(DashboardAzureMFALarge));
        public static Image DashboardBeyondTrustPasswordSafeConsoleOpenDirectlyLarge => Named(nameof(DashboardBeyondTrustPasswordSafeConsoleOpenDirectlyLarge));
        public static Image DashboardBitwardenLarge => Named(nameof(DashboardBitwardenLarge));
        public static Image DashboardCentrifyLarge => Named(nameof(DashboardCentrifyLarge));
        public static Image DashboardCertificateLarge => Named(nameof(DashboardCertificateLarge));
        public static Image DashboardCheckIsOnlineLarge => Named(nameof(DashboardCheckIsOnlineLarge));
        public static Image DashboardCheckOutLarge => Named(nameof(DashboardCheckOutLarge));
        public static Image DashboardCollapseAllSmall => Named(nameof(DashboardCollapseAllSmall));
        public static Image DashboardCopyLarge => Named(nameof(DashboardCopyLarge));
        public static Image DashboardCreatePlayListLarge => Named(nameof(DashboardCreatePlayListLarge));
        public static Image DashboardCredentialsLarge => Named(nameof(DashboardCredentialsLarge));
        public static Image DashboardCyberArkLarge => Named(nameof(DashboardCyberArkLarge));
        public static Image DashboardCyberArkPSMLarge => Named(nameof(DashboardCyberArkPSMLarge));
        public static Image DashboardDashboardLarge => Named(nameof(DashboardDashboardLarge));
        public static Image DashboardDashlaneLarge => Named(nameof(DashboardDashlaneLarge));
        public static Image DashboardDataSourcePermissionsLarge => Named(nameof(DashboardDataSourcePermissionsLarge));
        public static Image DashboardDataSourcesLarge => Named(nameof(DashboardDataSourcesLarge));
        public static Image DashboardDebugLarge => Named(nameof(DashboardDebugLarge));
        public static Image DashboardDropBoxLarge => Named(nameof(DashboardDropBoxLarge));
        public static Image DashboardDuoLarge => Named(nameof(DashboardDuoLarge));
        public static Image DashboardEditLarge => Named(nameof(DashboardEditLarge));
        public static Image DashboardExpandAllSmall => Named(nameof(DashboardExpandAllSmall));
        public static Image DashboardExportLarge => Named(nameof(DashboardExportLarge));
        public static Image DashboardGatewayLarge => Named(nameof(DashboardGatewayLarge));
        public static Image DashboardGoogleAuthenticatorLarge => Named(nameof(DashboardGoogleAuthenticatorLarge));
        public static Image DashboardGoogleDriveLarge => Named(nameof(DashboardGoogleDriveLarge));
        public static Image DashboardHashiCorpVaultLarge => Named(nameof(DashboardHashiCorpVaultLarge));
        public static Image DashboardHomeLarge => Named(nameof(DashboardHomeLarge));
        public static Image DashboardHubLarge => Named(nameof(DashboardHubLarge));
        public static Image DashboardHubPersonalLarge => Named(nameof(DashboardHubPersonalLarge));
        public static Image DashboardHuduLarge => Named(nameof(DashboardHuduLarge));
        public static Image DashboardIPListLarge => Named(nameof(DashboardIPListLarge));
        public static Image DashboardITGlueLarge => Named(nameof(DashboardITGlueLarge));
        public static Image DashboardImageLarge => Named(nameof(DashboardImageLarge));
        public static Image DashboardImportLarge => Named(nameof(DashboardImportLarge));
        public static Image DashboardKeepassLarge => Named(nameof(DashboardKeepassLarge));
        public static Image DashboardKeeperLarge => Named(nameof(DashboardKeeperLarge));
        public static Image DashboardKeyAgentManagerLarge => Named(nameof(DashboardKeyAgentManagerLarge));
        public static Image DashboardLocalSpecificLarge => Named(nameof(DashboardLocalSpecificLarge));
        public static Image DashboardLockLarge => Named(nameof(DashboardLockLarge));
        public static Image DashboardMailLarge => Named(nameof(DashboardMailLarge));
        public static Image DashboardMailSmall => Named(nameof(DashboardMailSmall));
        public static Image DashboardMicrosoftAuthenticatorLarge => Named(nameof(DashboardMicrosoftAuthenticatorLarge));
        public static Image DashboardMigrateCustomImagesLarge => Named(nameof(DashboardMigrateCustomImagesLarge));
        public static Image DashboardMigrateDatabaseLarge => Named(nameof(DashboardMigrateDatabaseLarge));
        public static Image DashboardMySQLLarge => Named(nameof(DashboardMySQLLarge));
        public static Image DashboardNewLarge => Named(nameof(DashboardNewLarge));
        public static Image DashboardOTPLarge => Named(nameof(DashboardOTPLarge));
        public static Image DashboardOneDriveLarge => Named(nameof(DashboardOneDriveLarge));
        public static Image DashboardOneDriveSmall => Named(nameof(DashboardOneDriveSmall));
        public static Image DashboardOnePasswordLarge => Named(nameof(DashboardOnePasswordLarge));
        public static Image DashboardOptionsLarge => Named(nameof(DashboardOptionsLarge));
        public static Image DashboardPamLarge => Named(nameof(DashboardPamLarge));
        public static Image DashboardPasswordAgeLarge => Named(nameof(DashboardPasswordAgeLarge));
        public static Image DashboardPasswordListLarge => Named(nameof(DashboardPasswordListLarge));
        public static Image DashboardPortScanLarge => Named(nameof(DashboardPortScanLarge));
        public static Image DashboardRDMLarge => Named(nameof(DashboardRDMLarge));
        public static Image DashboardRSASecurIDLarge => Named(nameof(DashboardRSASecurIDLarge));
        public static Image DashboardResetPasswordLarge => Named(nameof(DashboardResetPasswordLarge));
        public static Image DashboardRolesLarge => Named(nameof(DashboardRolesLarge));
        public static Image DashboardSQLiteLarge => Named(nameof(DashboardSQLiteLarge));
        public static Image DashboardSecretServerLarge => Named(nameof(DashboardSecretServerLarge));
        public static Image DashboardSecurityGroupLarge => Named(nameof(DashboardSecurityGroupLarge));
        public static Image DashboardSecurityProviderLarge => Named(nameof(DashboardSecurityProviderLarge));
        public static Image DashboardSendMessageLarge => Named(nameof(DashboardSendMessageLarge));
        public static Image DashboardSshShellLarge => Named(nameof(DashboardSshShellLarge));
        public static Image DashboardTransferToRepositoryLarge => Named(nameof(DashboardTransferToRepositoryLarge));
        public static Image DashboardTwoFactorLarge => Named(nameof(DashboardTwoFactorLarge));
        public static Image DashboardUserSpecificLarge => Named(nameof(DashboardUserSpecificLarge));
        public static Image DashboardUsersLarge => Named(nameof(DashboardUsersLarge));
        public static Image DashboardVPNLarge => Named(nameof(DashboardVPNLarge));
        public static Image DashboardWebDavLarge => Named(nameof(DashboardWebDavLarge));
        public static Image DashboardWebLarge => Named(nameof(DashboardWebLarge));
        public static Image DashboardYubikeyLarge => Named(nameof(DashboardYubikeyLarge));
        public static Image DataEntryBitcoinLarge => Named(nameof(DataEntryBitcoinLarge));
        public static Image DataEntryWalletLarge => Named(nameof(DataEntryWalletLarge));
        public static Image DataEntryWalletSmall => Named(nameof(DataEntryWalletSmall));
        public static Image DataEntryWebLarge => Named(nameof(DataEntryWebLarge));
        public static Image DataEntryWebSmall => Named(nameof(DataEntryWebSmall));
        public static Image DataSourceAzureLarge => Named(nameof(DataSourceAzureLarge));
        public static Image DataSourceDODLarge => Named(nameof(DataSourceDODLarge));
        public static Image DataSourceDPSLarge => Named(nameof(DataSourceDPSLarge));
        public static Image DataSourceHubLarge => Named(nameof(DataSourceHubLarge));
        public static Image DataSourceHubPersonalLarge => Named(nameof(DataSourceHubPersonalLarge));
        public static Image DataSourceMySQLLarge => Named(nameof(DataSourceMySQLLarge));
        public static Image DataSourceRDMOLarge => Named(nameof(DataSourceRDMOLarge));
        public static Image DataSourceSQLServerLarge => Named(nameof(DataSourceSQLServerLarge));
        public static Image DataSourceSQLiteLarge => Named(nameof(DataSourceSQLiteLarge));
        public static Image DataSourceWebDavLarge => Named(nameof(DataSourceWebDavLarge));
        public static Image DataSourceWebDavSmall => Named(nameof(DataSourceWebDavSmall));
        public static Image DataSourceWebLarge => Named(nameof(DataSourceWebLarge));
        public static Image DataSourceWebSmall => Named(nameof(DataSourceWebSmall));
        public static Image DocumentDefaultLarge => Named(nameof(DocumentDefaultLarge));
        public static Image DocumentTextLarge => Named(nameof(DocumentTextLarge));
        public static Image ErrorLarge => Named(nameof(ErrorLarge));
        public static Image ErrorSmall => Named(nameof(ErrorSmall));
        public static Image FavoriteBothOverlaySmall => Named(nameof(FavoriteBothOverlaySmall));
        public static Image FavoriteLocalOverlaySmall => Named(nameof(FavoriteLocalOverlaySmall));
        public static Image FavoriteOverlaySmall => Named(nameof(FavoriteOverlaySmall));
        public static Image TransparentSmall => Named(nameof(TransparentSmall));
        public static Image GroupFolderLarge => Named(nameof(GroupFolderLarge));
        public static Image GroupFolderSmall => Named(nameof(GroupFolderSmall));
        public static Image GroupRootSmall => Named(nameof(GroupRootSmall));
        public static Image JumpOverlaySmall => Named(nameof(JumpOverlaySmall));
        public static Image ListMoreVerticalBlack24 => Named(nameof(ListMoreVerticalBlack24));
        public static Image ListMoreVerticalWhite24 => Named(nameof(ListMoreVerticalWhite24));
        public static Image LockEditOverlaySmall => Named(nameof(LockEditOverlaySmall));
        public static Image NavAllSmall => Named(nameof(NavAllSmall));
        public static Image NavContactSmall => Named(nameof(NavContactSmall));
        public static Image NavDataSourcesSmall => Named(nameof(NavDataSourcesSmall));
        public static Image NavDocumentSmall => Named(nameof(NavDocumentSmall));
        public static Image NavFavoritesSmall => Named(nameof(NavFavoritesSmall));
        public static Image NavGroupSmall => Named(nameof(NavGroupSmall));
        public static Image OpenVPNConnect => Named(nameof(OpenVPNConnect));
        public static Image PowerShell => Named(nameof(PowerShell));
        public static Image PreferencesDaldevelAccountLarge => Named(nameof(PreferencesDaldevelAccountLarge));
        public static Image PreferencesExtensionManagerLarge => Named(nameof(PreferencesExtensionManagerLarge));
        public static Image PreferencesGeneralSettingsLarge => Named(nameof(PreferencesGeneralSettingsLarge));
        public static Image PreferencesRootLarge => Named(nameof(PreferencesRootLarge));
        public static Image PreferencesSecurityLarge => Named(nameof(PreferencesSecurityLarge));
        public static Image PreferencesToolboxLarge => Named(nameof(PreferencesToolboxLarge));
        public static Image PreferencesToolsLarge => Named(nameof(PreferencesToolsLarge));
        public static Image PreferencesUserInterfaceLarge => Named(nameof(PreferencesUserInterfaceLarge));
        public static Image RecordingOverlaySmall => Named(nameof(RecordingOverlaySmall));
        public static Image ReportExpiredSoftwareLarge => Named(nameof(ReportExpiredSoftwareLarge));
        public static Image ReportExpiredSoftwareSmall => Named(nameof(ReportExpiredSoftwareSmall));
        public static Image RibbonAddLarge => Named(nameof(RibbonAddLarge));
        public static Image RibbonAddSmall => Named(nameof(RibbonAddSmall));
        public static Image RibbonAdministrationLogSmall => Named(nameof(RibbonAdministrationLogSmall));
        public static Image RibbonAdvancedSearchLarge => Named(nameof(RibbonAdvancedSearchLarge));
        public static Image RibbonAllEntriesLarge => Named(nameof(RibbonAllEntriesLarge));
        public static Image RibbonAppBarLarge => Named(nameof(RibbonAppBarLarge));
        public static Image RibbonAppBarSmall => Named(nameof(RibbonAppBarSmall));
        public static Image RibbonAppSwitchLarge => Named(nameof(RibbonAppSwitchLarge));
        public static Image RibbonAppSwitchSmall => Named(nameof(RibbonAppSwitchSmall));
        public static Image RibbonAttachmentSmall => Named(nameof(RibbonAttachmentSmall));
        public static Image RibbonAzureLarge => Named(nameof(RibbonAzureLarge));
        public static Image RibbonCancelLarge => Named(nameof(RibbonCancelLarge));
        public static Image RibbonCertificateLarge => Named(nameof(RibbonCertificateLarge));
        public static Image RibbonChangeHistoryLarge => Named(nameof(RibbonChangeHistoryLarge));
        public static Image RibbonChangePasswordLarge => Named(nameof(RibbonChangePasswordLarge));
        public static Image RibbonCharmsLarge => Named(nameof(RibbonCharmsLarge));
        public static Image RibbonCharmsSmall => Named(nameof(RibbonCharmsSmall));
        public static Image RibbonCheckInLarge => Named(nameof(RibbonCheckInLarge));
        public static Image RibbonCheckOutLarge => Named(nameof(RibbonCheckOutLarge));
        public static Image RibbonCheckVersionLarge => Named(nameof(RibbonCheckVersionLarge));
        public static Image RibbonCheckVersionSmall => Named(nameof(RibbonCheckVersionSmall));
        public static Image RibbonCleanUpLogsLarge => Named(nameof(RibbonCleanUpLogsLarge));
        public static Image RibbonClipboardLarge => Named(nameof(RibbonClipboardLarge));
        public static Image RibbonCloudEditAccountLarge => Named(nameof(RibbonCloudEditAccountLarge));
        public static Image RibbonCloudLarge => Named(nameof(RibbonCloudLarge));
        public static Image RibbonCommandLineLarge => Named(nameof(RibbonCommandLineLarge));
        public static Image RibbonCompanySmall => Named(nameof(RibbonCompanySmall));
        public static Image RibbonCompareLarge => Named(nameof(RibbonCompareLarge));
        public static Image RibbonConnectLarge => Named(nameof(RibbonConnectLarge));
        public static Image RibbonConnectSmall => Named(nameof(RibbonConnectSmall));
        public static Image RibbonContactLarge => Named(nameof(RibbonContactLarge));
        public static Image RibbonControlAltDeleteLarge => Named(nameof(RibbonControlAltDeleteLarge));
        public static Image RibbonControlAltDeleteSmall => Named(nameof(RibbonControlAltDeleteSmall));
        public static Image RibbonCopyConnectionStringLarge => Named(nameof(RibbonCopyConnectionStringLarge));
        public static Image RibbonCopyDomainLarge => Named(nameof(RibbonCopyDomainLarge));
        public static Image RibbonCopyOTPLarge => Named(nameof(RibbonCopyOTPLarge));
        public static Image RibbonCopyPasswordLarge => Named(nameof(RibbonCopyPasswordLarge));
        public static Image RibbonCopyPasswordSmall => Named(nameof(RibbonCopyPasswordSmall));
        public static Image RibbonCopySerialLarge => Named(nameof(RibbonCopySerialLarge));
        public static Image RibbonCopyUrlLarge => Named(nameof(RibbonCopyUrlLarge));
        public static Image RibbonCopyUserNameLarge => Named(nameof(RibbonCopyUserNameLarge));
        public static Image RibbonCopyUserNamePasswordLarge => Named(nameof(RibbonCopyUserNamePasswordLarge));
        public static Image RibbonCopyUserNameSmall => Named(nameof(RibbonCopyUserNameSmall));
        public static Image RibbonCredentialsLarge => Named(nameof(RibbonCredentialsLarge));
        public static Image RibbonCredentialsSmall => Named(nameof(RibbonCredentialsSmall));
        public static Image RibbonDaldevelGatewayLarge => Named(nameof(RibbonDaldevelGatewayLarge));
        public static Image RibbonDashboardSmall => Named(nameof(RibbonDashboardSmall));
        public static Image RibbonDataEntryLarge => Named(nameof(RibbonDataEntryLarge));
        public static Image RibbonDataSourceSettingsLarge => Named(nameof(RibbonDataSourceSettingsLarge));
        public static Image RibbonDataSourcesLarge => Named(nameof(RibbonDataSourcesLarge));
        public static Image RibbonDeleteSmall => Named(nameof(RibbonDeleteSmall));
        public static Image RibbonDiagnosticLarge => Named(nameof(RibbonDiagnosticLarge));
        public static Image RibbonDisconnectLarge => Named(nameof(RibbonDisconnectLarge));
        public static Image RibbonDocumentLarge => Named(nameof(RibbonDocumentLarge));
        public static Image RibbonDocumentSmall => Named(nameof(RibbonDocumentSmall));
        public static Image RibbonDownloadSmall => Named(nameof(RibbonDownloadSmall));
        public static Image RibbonDuoSelectDeviceLarge => Named(nameof(RibbonDuoSelectDeviceLarge));
        public static Image RibbonDuoSelectDeviceSmall => Named(nameof(RibbonDuoSelectDeviceSmall));
        public static Image RibbonEditBatchActionLarge => Named(nameof(RibbonEditBatchActionLarge));
        public static Image RibbonEditBatchLarge => Named(nameof(RibbonEditBatchLarge));
        public static Image RibbonEditBatchSmall => Named(nameof(RibbonEditBatchSmall));
        public static Image RibbonEditLarge => Named(nameof(RibbonEditLarge));
        public static Image RibbonEditSmall => Named(nameof(RibbonEditSmall));
        public static Image RibbonEmbeddedLarge => Named(nameof(RibbonEmbeddedLarge));
        public static Image RibbonEntryHistoryLarge => Named(nameof(RibbonEntryHistoryLarge));
        public static Image RibbonExecuteMacroLarge => Named(nameof(RibbonExecuteMacroLarge));
        public static Image RibbonExecuteMacroSmall => Named(nameof(RibbonExecuteMacroSmall));
        public static Image RibbonExitFullscreenLarge => Named(nameof(RibbonExitFullscreenLarge));
        public static Image RibbonExitFullscreenSmall => Named(nameof(RibbonExitFullscreenSmall));
        public static Image RibbonExportLarge => Named(nameof(RibbonExportLarge));
        public static Image RibbonExportRDPLarge => Named(nameof(RibbonExportRDPLarge));
        public static Image RibbonExportRDPSmall => Named(nameof(RibbonExportRDPSmall));
        public static Image RibbonExportSmall => Named(nameof(RibbonExportSmall));
        public static Image RibbonExtensionManagerLarge => Named(nameof(RibbonExtensionManagerLarge));
        public static Image RibbonFavoritesLarge => Named(nameof(RibbonFavoritesLarge));
        public static Image RibbonFavoritesSmall => Named(nameof(RibbonFavoritesSmall));
        public static Image RibbonFeedbackSmall => Named(nameof(RibbonFeedbackSmall));
        public static Image RibbonFlagFavoriteSmall => Named(nameof(RibbonFlagFavoriteSmall));
        public static Image RibbonFolderSmall => Named(nameof(RibbonFolderSmall));
        public static Image RibbonFullscreenLarge => Named(nameof(RibbonFullscreenLarge));
        public static Image RibbonFullscreenSmall => Named(nameof(RibbonFullscreenSmall));
        public static Image RibbonGoOfflineLarge => Named(nameof(RibbonGoOfflineLarge));
        public static Image RibbonGoogleAuthenticatorLarge => Named(nameof(RibbonGoogleAuthenticatorLarge));
        public static Image RibbonGrabOffSmall => Named(nameof(RibbonGrabOffSmall));
        public static Image RibbonGrabSmall => Named(nameof(RibbonGrabSmall));
        public static Image RibbonGroupLarge => Named(nameof(RibbonGroupLarge));
        public static Image RibbonHelpLarge => Named(nameof(RibbonHelpLarge));
        public static Image RibbonHyperVLarge => Named(nameof(RibbonHyperVLarge));
        public static Image RibbonImportLarge => Named(nameof(RibbonImportLarge));
        public static Image RibbonImportNetworkScanSmall => Named(nameof(RibbonImportNetworkScanSmall));
        public static Image RibbonImportSmall => Named(nameof(RibbonImportSmall));
        public static Image RibbonInformationLarge => Named(nameof(RibbonInformationLarge));
        public static Image RibbonInformationSmall => Named(nameof(RibbonInformationSmall));
        public static Image RibbonInsertLogCommentLarge => Named(nameof(RibbonInsertLogCommentLarge));
        public static Image RibbonInsertLogCommentSmall => Named(nameof(RibbonInsertLogCommentSmall));
        public static Image RibbonInventoryReportLarge => Named(nameof(RibbonInventoryReportLarge));
        public static Image RibbonJumpLarge => Named(nameof(RibbonJumpLarge));
        public static Image RibbonKeyboardRedirectSmall => Named(nameof(RibbonKeyboardRedirectSmall));
        public static Image RibbonLayoutLarge => Named(nameof(RibbonLayoutLarge));
        public static Image RibbonLocalSpecificLarge => Named(nameof(RibbonLocalSpecificLarge));
        public static Image RibbonLockLarge => Named(nameof(RibbonLockLarge));
        public static Image RibbonLockSmall => Named(nameof(RibbonLockSmall));
        public static Image RibbonLogOffLarge => Named(nameof(RibbonLogOffLarge));
        public static Image RibbonLoginLarge => Named(nameof(RibbonLoginLarge));
        public static Image RibbonMagnifierZoomInSmall => Named(nameof(RibbonMagnifierZoomInSmall));
        public static Image RibbonMagnifierZoomOutSmall => Named(nameof(RibbonMagnifierZoomOutSmall));
        public static Image RibbonMagnifierZoomSmall => Named(nameof(RibbonMagnifierZoomSmall));
        public static Image RibbonMailLarge => Named(nameof(RibbonMailLarge));
        public static Image RibbonMailSmall => Named(nameof(RibbonMailSmall));
        public static Image RibbonMoreSmall => Named(nameof(RibbonMoreSmall));
        public static Image RibbonMultiVaultAdvancedSearchLarge => Named(nameof(RibbonMultiVaultAdvancedSearchLarge));
        public static Image RibbonNavigationLarge => Named(nameof(RibbonNavigationLarge));
        public static Image RibbonNewFolderLarge => Named(nameof(RibbonNewFolderLarge));
        public static Image RibbonNoteLarge => Named(nameof(RibbonNoteLarge));
        public static Image RibbonOTPLarge => Named(nameof(RibbonOTPLarge));
        public static Image RibbonOpenHostLarge => Named(nameof(RibbonOpenHostLarge));
        public static Image RibbonOpenLarge => Named(nameof(RibbonOpenLarge));
        public static Image RibbonOpenWebLarge => Named(nameof(RibbonOpenWebLarge));
        public static Image RibbonOptionsLarge => Named(nameof(RibbonOptionsLarge));
        public static Image RibbonPackDataSourceLarge => Named(nameof(RibbonPackDataSourceLarge));
        public static Image RibbonPasswordAnalyserLarge => Named(nameof(RibbonPasswordAnalyserLarge));
        public static Image RibbonPasswordGeneratorLarge => Named(nameof(RibbonPasswordGeneratorLarge));
        public static Image RibbonPasswordGeneratorSmall => Named(nameof(RibbonPasswordGeneratorSmall));
        public static Image RibbonPasswordHistorySmall => Named(nameof(RibbonPasswordHistorySmall));
        public static Image RibbonPasswordTemplateLarge => Named(nameof(RibbonPasswordTemplateLarge));
        public static Image RibbonPauseLarge => Named(nameof(RibbonPauseLarge));
        public static Image RibbonPlayListLarge => Named(nameof(RibbonPlayListLarge));
        public static Image RibbonPlayListSmall => Named(nameof(RibbonPlayListSmall));
        public static Image RibbonPortGeneratorLarge => Named(nameof(RibbonPortGeneratorLarge));
        public static Image RibbonPortGeneratorSmall => Named(nameof(RibbonPortGeneratorSmall));
        public static Image RibbonPrivateKeyLarge => Named(nameof(RibbonPrivateKeyLarge));
        public static Image RibbonPrivilegedAccountLarge => Named(nameof(RibbonPrivilegedAccountLarge));
        public static Image RibbonProfilerLarge => Named(nameof(RibbonProfilerLarge));
        public static Image RibbonQuickConnectLarge => Named(nameof(RibbonQuickConnectLarge));
        public static Image RibbonRDMOBackupExecuteLarge => Named(nameof(RibbonRDMOBackupExecuteLarge));
        public static Image RibbonRDMOBackupLarge => Named(nameof(RibbonRDMOBackupLarge));
        public static Image RibbonRDMOBackupRestoreLarge => Named(nameof(RibbonRDMOBackupRestoreLarge));
        public static Image RibbonRDMOLarge => Named(nameof(RibbonRDMOLarge));
        public static Image RibbonRDPLarge => Named(nameof(RibbonRDPLarge));
        public static Image RibbonRecordLarge => Named(nameof(RibbonRecordLarge));
        public static Image RibbonRecordSmall => Named(nameof(RibbonRecordSmall));
        public static Image RibbonRefactorTypeLarge => Named(nameof(RibbonRefactorTypeLarge));
        public static Image RibbonRefreshFromADLarge => Named(nameof(RibbonRefreshFromADLarge));
        public static Image RibbonRefreshLarge => Named(nameof(RibbonRefreshLarge));
        public static Image RibbonRefreshSmall => Named(nameof(RibbonRefreshSmall));
        public static Image RibbonRegisterVersionLarge => Named(nameof(RibbonRegisterVersionLarge));
        public static Image RibbonRemoteEventSmall => Named(nameof(RibbonRemoteEventSmall));
        public static Image RibbonRemotePrinterSmall => Named(nameof(RibbonRemotePrinterSmall));
        public static Image RibbonRemoteProcessLarge => Named(nameof(RibbonRemoteProcessLarge));
        public static Image RibbonRemoteProcessSmall => Named(nameof(RibbonRemoteProcessSmall));
        public static Image RibbonRemoteProgramLarge => Named(nameof(RibbonRemoteProgramLarge));
        public static Image RibbonRemoteProgramSmall => Named(nameof(RibbonRemoteProgramSmall));
        public static Image RibbonRemoteRegistryLarge => Named(nameof(RibbonRemoteRegistryLarge));
        public static Image RibbonRemoteRegistrySmall => Named(nameof(RibbonRemoteRegistrySmall));
        public static Image RibbonRemoteServiceLarge => Named(nameof(RibbonRemoteServiceLarge));
        public static Image RibbonRemoteServiceSmall => Named(nameof(RibbonRemoteServiceSmall));
        public static Image RibbonRemoteShareLarge => Named(nameof(RibbonRemoteShareLarge));
        public static Image RibbonRemoteShareSmall => Named(nameof(RibbonRemoteShareSmall));
        public static Image RibbonRenameLarge => Named(nameof(RibbonRenameLarge));
        public static Image RibbonReportLarge => Named(nameof(RibbonReportLarge));
        public static Image RibbonReportSmall => Named(nameof(RibbonReportSmall));
        public static Image RibbonRepositoryLarge => Named(nameof(RibbonRepositoryLarge));
        public static Image RibbonRepositorySmall => Named(nameof(RibbonRepositorySmall));
        public static Image RibbonRevertLarge => Named(nameof(RibbonRevertLarge));
        public static Image RibbonRolesLarge => Named(nameof(RibbonRolesLarge));
        public static Image RibbonRolesSmall => Named(nameof(RibbonRolesSmall));
        public static Image RibbonRoyalTSLarge => Named(nameof(RibbonRoyalTSLarge));
        public static Image RibbonS3Large => Named(nameof(RibbonS3Large));
        public static Image RibbonSaveAsLarge => Named(nameof(RibbonSaveAsLarge));
        public static Image RibbonSaveSmall => Named(nameof(RibbonSaveSmall));
        public static Image RibbonSearchLarge => Named(nameof(RibbonSearchLarge));
        public static Image RibbonSecurityGroupLarge => Named(nameof(RibbonSecurityGroupLarge));
        public static Image RibbonSecurityLarge => Named(nameof(RibbonSecurityLarge));
        public static Image RibbonSecurityProviderLarge => Named(nameof(RibbonSecurityProviderLarge));
        public static Image RibbonSessionLarge => Named(nameof(RibbonSessionLarge));
        public static Image RibbonSessionSmall => Named(nameof(RibbonSessionSmall));
        public static Image RibbonSessionToolLarge => Named(nameof(RibbonSessionToolLarge));
        public static Image RibbonSharedLogSmall => Named(nameof(RibbonSharedLogSmall));
        public static Image RibbonSmsLarge => Named(nameof(RibbonSmsLarge));
        public static Image RibbonSortLarge => Named(nameof(RibbonSortLarge));
        public static Image RibbonSshLarge => Named(nameof(RibbonSshLarge));
        public static Image RibbonStartLarge => Named(nameof(RibbonStartLarge));
        public static Image RibbonStartScreenLarge => Named(nameof(RibbonStartScreenLarge));
        public static Image RibbonStartScreenSmall => Named(nameof(RibbonStartScreenSmall));
        public static Image RibbonStatusEditSmall => Named(nameof(RibbonStatusEditSmall));
        public static Image RibbonStatusLarge => Named(nameof(RibbonStatusLarge));
        public static Image RibbonStatusSmall => Named(nameof(RibbonStatusSmall));
        public static Image RibbonStopLarge => Named(nameof(RibbonStopLarge));
        public static Image RibbonSubConnectionLarge => Named(nameof(RibbonSubConnectionLarge));
        public static Image RibbonSyncOfflineLarge => Named(nameof(RibbonSyncOfflineLarge));
        public static Image RibbonSynchronizeLarge => Named(nameof(RibbonSynchronizeLarge));
        public static Image RibbonTVPlaySmall => Named(nameof(RibbonTVPlaySmall));
        public static Image RibbonTVStopSmall => Named(nameof(RibbonTVStopSmall));
        public static Image RibbonTaskSchedulerLarge => Named(nameof(RibbonTaskSchedulerLarge));
        public static Image RibbonTaskSchedulerSmall => Named(nameof(RibbonTaskSchedulerSmall));
        public static Image RibbonTemplateLarge => Named(nameof(RibbonTemplateLarge));
        public static Image RibbonTemplateSmall => Named(nameof(RibbonTemplateSmall));
        public static Image RibbonTerminalServicesLarge => Named(nameof(RibbonTerminalServicesLarge));
        public static Image RibbonTextCodeLarge => Named(nameof(RibbonTextCodeLarge));
        public static Image RibbonThumbnailsSmall => Named(nameof(RibbonThumbnailsSmall));
        public static Image RibbonTodoLarge => Named(nameof(RibbonTodoLarge));
        public static Image RibbonTodoSmall => Named(nameof(RibbonTodoSmall));
        public static Image RibbonTrashLarge => Named(nameof(RibbonTrashLarge));
        public static Image RibbonTrashSmall => Named(nameof(RibbonTrashSmall));
        public static Image RibbonTwoFactorLarge => Named(nameof(RibbonTwoFactorLarge));
        public static Image RibbonUnflagFavoriteSmall => Named(nameof(RibbonUnflagFavoriteSmall));
        public static Image RibbonUnlockSmall => Named(nameof(RibbonUnlockSmall));
        public static Image RibbonUpdateDocumentLarge => Named(nameof(RibbonUpdateDocumentLarge));
        public static Image RibbonUserSpecificLarge => Named(nameof(RibbonUserSpecificLarge));
        public static Image RibbonUsersLarge => Named(nameof(RibbonUsersLarge));
        public static Image RibbonUsersSmall => Named(nameof(RibbonUsersSmall));
        public static Image RibbonVMWareLarge => Named(nameof(RibbonVMWareLarge));
        public static Image RibbonVPNCloseLarge => Named(nameof(RibbonVPNCloseLarge));
        public static Image RibbonVPNLarge => Named(nameof(RibbonVPNLarge));
        public static Image RibbonVPNNoLarge => Named(nameof(RibbonVPNNoLarge));
        public static Image RibbonVPNOpenLarge => Named(nameof(RibbonVPNOpenLarge));
        public static Image RibbonVariableLarge => Named(nameof(RibbonVariableLarge));
        public static Image RibbonVaultLarge => Named(nameof(RibbonVaultLarge));
        public static Image RibbonViewApplicationLogSmall => Named(nameof(RibbonViewApplicationLogSmall));
        public static Image RibbonViewLarge => Named(nameof(RibbonViewLarge));
        public static Image RibbonViewOnlyDisableLarge => Named(nameof(RibbonViewOnlyDisableLarge));
        public static Image RibbonViewOnlyDisableSmall => Named(nameof(RibbonViewOnlyDisableSmall));
        public static Image RibbonViewOnlyLarge => Named(nameof(RibbonViewOnlyLarge));
        public static Image RibbonViewOnlySmall => Named(nameof(RibbonViewOnlySmall));
        public static Image RibbonViewPasswordLarge => Named(nameof(RibbonViewPasswordLarge));
        public static Image RibbonViewPasswordSmall => Named(nameof(RibbonViewPasswordSmall));
        public static Image RibbonViewSmall => Named(nameof(RibbonViewSmall));
        public static Image RibbonWebLarge => Named(nameof(RibbonWebLarge));
        public static Image RibbonWebSmall => Named(nameof(RibbonWebSmall));
        public static Image RibbonWhatsNewSmall => Named(nameof(RibbonWhatsNewSmall));
        public static Image RibbonWindowPreviousLarge => Named(nameof(RibbonWindowPreviousLarge));
        public static Image RibbonYubikeyLarge => Named(nameof(RibbonYubikeyLarge));
        public static Image RunningOverlaySmall => Named(nameof(RunningOverlaySmall));
        public static Image S3BucketSmall => Named(nameof(S3BucketSmall));
        public static Image SealOverlaySmall => Named(nameof(SealOverlaySmall));
        public static Image SectionCustomFieldLarge => Named(nameof(SectionCustomFieldLarge));
        public static Image SectionRDPGatewayLarge => Named(nameof(SectionRDPGatewayLarge));
        public static Image SessionAppleRemoteDesktopLarge => Named(nameof(SessionAppleRemoteDesktopLarge));
        public static Image SessionAppleRemoteDesktopSmall => Named(nameof(SessionAppleRemoteDesktopSmall));
        public static Image SessionAzureStorageSmall => Named(nameof(SessionAzureStorageSmall));
        public static Image SessionBeyondTrustPasswordSafeLarge => Named(nameof(SessionBeyondTrustPasswordSafeLarge));
        public static Image SessionCommandLineSmall => Named(nameof(SessionCommandLineSmall));
        public static Image SessionCyberArkJumpLarge => Named(nameof(SessionCyberArkJumpLarge));
        public static Image SessionFtpSmall => Named(nameof(SessionFtpSmall));
        public static Image SessionGoToAssistLarge => Named(nameof(SessionGoToAssistLarge));
        public static Image SessionGoogleDriveLarge => Named(nameof(SessionGoogleDriveLarge));
        public static Image SessionHostLarge => Named(nameof(SessionHostLarge));
        public static Image SessionHostSmall => Named(nameof(SessionHostSmall));
        public static Image SessionIESmall => Named(nameof(SessionIESmall));
        public static Image SessionInventoryReportLarge => Named(nameof(SessionInventoryReportLarge));
        public static Image SessionOneDriveLarge => Named(nameof(SessionOneDriveLarge));
        public static Image SessionPortForwardLarge => Named(nameof(SessionPortForwardLarge));
        public static Image SessionPortForwardSmall => Named(nameof(SessionPortForwardSmall));
        public static Image SessionRDPSmall => Named(nameof(SessionRDPSmall));
        public static Image SessionS3ConsoleLarge => Named(nameof(SessionS3ConsoleLarge));
        public static Image SessionScreenConnectLarge => Named(nameof(SessionScreenConnectLarge));
        public static Image SessionSshShellSmall => Named(nameof(SessionSshShellSmall));
        public static Image SessionSshTerminalLarge => Named(nameof(SessionSshTerminalLarge));
        public static Image SessionSshTerminalSmall => Named(nameof(SessionSshTerminalSmall));
        public static Image SessionSshTunnelLarge => Named(nameof(SessionSshTunnelLarge));
        public static Image SessionSshTunnelSmall => Named(nameof(SessionSshTunnelSmall));
        public static Image SessionTFTPLarge => Named(nameof(SessionTFTPLarge));
        public static Image SessionTeampassLarge => Named(nameof(SessionTeampassLarge));
        public static Image SessionTelnetTerminalLarge => Named(nameof(SessionTelnetTerminalLarge));
        public static Image SessionTelnetTerminalSmall => Named(nameof(SessionTelnetTerminalSmall));
        public static Image SessionVMWareConsoleLarge => Named(nameof(SessionVMWareConsoleLarge));
        public static Image SessionVNCLarge => Named(nameof(SessionVNCLarge));
        public static Image SessionVNCSmall => Named(nameof(SessionVNCSmall));
        public static Image SessionWaykSmall => Named(nameof(SessionWaykSmall));
        public static Image SessionWebBrowserSmall => Named(nameof(SessionWebBrowserSmall));
        public static Image ShortcutOverlaySmall => Named(nameof(ShortcutOverlaySmall));
        public static Image StatusAddOnMissingLarge => Named(nameof(StatusAddOnMissingLarge));
        public static Image StatusCheckSmall => Named(nameof(StatusCheckSmall));
        public static Image StatusConnectedLarge => Named(nameof(StatusConnectedLarge));
        public static Image StatusConnectedSmall => Named(nameof(StatusConnectedSmall));
        public static Image StatusDefaultLarge => Named(nameof(StatusDefaultLarge));
        public static Image StatusDefaultSmall => Named(nameof(StatusDefaultSmall));
        public static Image StatusDisabledLarge => Named(nameof(StatusDisabledLarge));
        public static Image StatusDisabledSmall => Named(nameof(StatusDisabledSmall));
        public static Image StatusEmbeddedSmall => Named(nameof(StatusEmbeddedSmall));
        public static Image StatusExpiredLarge => Named(nameof(StatusExpiredLarge));
        public static Image StatusExpiredSmall => Named(nameof(StatusExpiredSmall));
        public static Image StatusFailSmall => Named(nameof(StatusFailSmall));
        public static Image StatusInformationSmall => Named(nameof(StatusInformationSmall));
        public static Image StatusLockedLarge => Named(nameof(StatusLockedLarge));
        public static Image StatusLockedSmall => Named(nameof(StatusLockedSmall));
        public static Image StatusSuccessSmall => Named(nameof(StatusSuccessSmall));
        public static Image StatusVMToolsNotReadySmall => Named(nameof(StatusVMToolsNotReadySmall));
        public static Image StatusVMToolsOutOfDateSmall => Named(nameof(StatusVMToolsOutOfDateSmall));
        public static Image StatusVMToolsReadySmall => Named(nameof(StatusVMToolsReadySmall));
        public static Image StatusVMwarePoweredOnSmall => Named(nameof(StatusVMwarePoweredOnSmall));
        public static Image StatusVMwareSuspendedSmall => Named(nameof(StatusVMwareSuspendedSmall));
        public static Image StatusVMwareVirtualMachineSmall => Named(nameof(StatusVMwareVirtualMachineSmall));
        public static Image StatusWarningLarge => Named(nameof(StatusWarningLarge));
        public static Image StatusWarningSmall => Named(nameof(StatusWarningSmall));
        public static Image StatusWaykDenMachineSmall => Named(nameof(StatusWaykDenMachineSmall));
        /// <summary>
        /// The SVG converter the start hands over (ServiceInitializer); it is a service, not an image.
        /// </summary>
        internal static ImageManager.SvgConverterService SvgConverterService { get; set; }
        public static Image VPNCiscoLarge => Named(nameof(VPNCiscoLarge));
        public static Image VPNSshLarge => Named(nameof(VPNSshLarge));
        public static Image VPNSshSmall => Named(nameof(VPNSshSmall));
        public static Image WarningLarge => Named(nameof(WarningLarge));
        public static Image WarningSmall => Named(nameof(WarningSmall));
    }
}
