/*
 * Registers platform-specific import and export descriptors with IServiceExtensions.Instance, at
 * most once per process. Each nested descriptor subclasses a shared descriptor type and overrides
 * only Execute. Execute ignores its argument and clicks the matching item of the main menu's
 * import/export menu manager, so the action runs through the same handler as a user's menu choice.
 * The menu item is looked up when Execute runs, so the menus need to exist only when a descriptor
 * is executed, not when Initialize registers it.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class EmbeddedImportExportDescriptorInitializer
{
    /// <summary>
    /// Set by the first call; later calls to Initialize return without registering duplicates.
    /// </summary>
    private static bool initialized;

    public static void Initialize()
    {
		if (initialized)
		{
			return;
		}

		// The flag is set before any registration, so if a registration throws, later calls still
		// return at once and the remaining descriptors stay unregistered.
		initialized = true;

        // Eleven import descriptors follow, and each one's Execute takes a ConnectionEngine.
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportConnectionRdmDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportConnectionJsonDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportConnectionRdpDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportComputersDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportNetworkScanDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportGenericCsvDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportFromRoyalTSDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportFromRDCMDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportFromKeePassXCCsvDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportFromKeePassXmlDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacImportFromOnePasswordCsvDescriptor());

        // Thirteen export descriptors follow, and each one's Execute takes an
        // ExportExecutionContext.
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportSelectionRdmDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportRdpConnectionDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportSelectionJsonDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportSelectionCsvDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportSelectionHtmlDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportSelectionXmlDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportEntryDocumentationDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportVaultRdmDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportVaultJsonDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportVaultCsvDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportVaultHtmlDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportVaultXmlDescriptor());
        IServiceExtensions.Instance.RegisterDescriptor(new MacExportAllConnectionsDocumentationDescriptor());
    }

    /// <summary>
    /// Discards the export context and clicks MnuExportAllConnectionsDocumentation.
    /// </summary>
    private sealed class MacExportAllConnectionsDocumentationDescriptor : ExportAllConnectionsDocumentationDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportAllConnectionsDocumentation.PerformClick();
    }

    /// <summary>
    /// Discards the export context and clicks MnuExportEntryDocumentation, so the entry being
    /// documented is whatever that menu handler picks.
    /// </summary>
    private sealed class MacExportEntryDocumentationDescriptor : ExportEntryDocumentationDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportEntryDocumentation.PerformClick();
    }

    /// <summary>
    /// Clicks MnuExportRDPConnection; the context passed in plays no part.
    /// </summary>
    private sealed class MacExportRdpConnectionDescriptor : ExportRdpConnectionDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportRDPConnection.PerformClick();
    }

    /// <summary>
    /// Clicks MnuExportEntryCsv for the selection CSV export.
    /// </summary>
    private sealed class MacExportSelectionCsvDescriptor : ExportSelectionCsvDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportEntryCsv.PerformClick();
    }

    /// <summary>
    /// Clicks MnuExportEntryHtml for the selection HTML export.
    /// </summary>
    private sealed class MacExportSelectionHtmlDescriptor : ExportSelectionHtmlDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportEntryHtml.PerformClick();
    }

    /// <summary>
    /// The selection JSON export maps to MnuExportRDMConnectionJson, not to an Entry-named item.
    /// </summary>
    private sealed class MacExportSelectionJsonDescriptor : ExportSelectionJsonDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportRDMConnectionJson.PerformClick();
    }

    /// <summary>
    /// The selection export in the Rdm format maps to MnuExportRDMConnection.
    /// </summary>
    private sealed class MacExportSelectionRdmDescriptor : ExportSelectionRdmDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportRDMConnection.PerformClick();
    }

    /// <summary>
    /// Clicks MnuExportEntryXml for the selection XML export.
    /// </summary>
    private sealed class MacExportSelectionXmlDescriptor : ExportSelectionXmlDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportEntryXml.PerformClick();
    }

    /// <summary>
    /// The vault CSV export maps to the MnuExportAllConnectionCsv item.
    /// </summary>
    private sealed class MacExportVaultCsvDescriptor : ExportVaultCsvDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportAllConnectionCsv.PerformClick();
    }

    /// <summary>
    /// The vault HTML export maps to the MnuExportAllConnectionHtml item.
    /// </summary>
    private sealed class MacExportVaultHtmlDescriptor : ExportVaultHtmlDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportAllConnectionHtml.PerformClick();
    }

    /// <summary>
    /// The vault JSON export maps to MnuExportConnectionListJson, which is named differently from
    /// the CSV, HTML and XML vault items.
    /// </summary>
    private sealed class MacExportVaultJsonDescriptor : ExportVaultJsonDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportConnectionListJson.PerformClick();
    }

    /// <summary>
    /// The vault export in the Rdm format maps to MnuExportConnectionList.
    /// </summary>
    private sealed class MacExportVaultRdmDescriptor : ExportVaultRdmDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportConnectionList.PerformClick();
    }

    /// <summary>
    /// The vault XML export maps to the MnuExportAllConnectionXml item.
    /// </summary>
    private sealed class MacExportVaultXmlDescriptor : ExportVaultXmlDescriptor
    {
        public override void Execute(ExportExecutionContext context) => UIManager.MainMenuManager.ImportExportMenuManager.MnuExportAllConnectionXml.PerformClick();
    }

    /// <summary>
    /// Discards the engine argument and clicks MnuImportComputers.
    /// </summary>
    private sealed class MacImportComputersDescriptor : ImportComputersDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportComputers.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportConnectionJson; the engine passed in is not used.
    /// </summary>
    private sealed class MacImportConnectionJsonDescriptor : ImportConnectionJsonDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportConnectionJson.PerformClick();
    }

    /// <summary>
    /// The import in the Rdm format maps to MnuImportConnection.
    /// </summary>
    private sealed class MacImportConnectionRdmDescriptor : ImportConnectionRdmDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportConnection.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportRDP for RDP file import.
    /// </summary>
    private sealed class MacImportConnectionRdpDescriptor : ImportConnectionRdpDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportRDP.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportLoginFromKeePassXCCsv for the KeePassXC CSV import.
    /// </summary>
    private sealed class MacImportFromKeePassXCCsvDescriptor : ImportFromKeePassXCCsvDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportLoginFromKeePassXCCsv.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportLoginFromKeePassXml for the KeePass XML import.
    /// </summary>
    private sealed class MacImportFromKeePassXmlDescriptor : ImportFromKeePassXmlDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportLoginFromKeePassXml.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportLoginOnePasswordCsv for the 1Password CSV import.
    /// </summary>
    private sealed class MacImportFromOnePasswordCsvDescriptor : ImportFromOnePasswordCsvDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportLoginOnePasswordCsv.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportFromRDCM; the engine passed in is not used.
    /// </summary>
    private sealed class MacImportFromRDCMDescriptor : ImportFromRDCMDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportFromRDCM.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportFromRoyalTS; the engine passed in is not used.
    /// </summary>
    private sealed class MacImportFromRoyalTSDescriptor : ImportFromRoyalTSDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportFromRoyalTS.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportGenericCsv for generic CSV import.
    /// </summary>
    private sealed class MacImportGenericCsvDescriptor : ImportGenericCsvDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportGenericCsv.PerformClick();
    }

    /// <summary>
    /// Clicks MnuImportNetworkScan; the engine passed in is not used.
    /// </summary>
    private sealed class MacImportNetworkScanDescriptor : ImportNetworkScanDescriptor
    {
        public override void Execute(ConnectionEngine engine) => UIManager.MainMenuManager.ImportExportMenuManager.MnuImportNetworkScan.PerformClick();
    }
}
