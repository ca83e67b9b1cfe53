/*
 * Converts a docking layout between an XmlDockSiteLayout object and its XML text. Read and Write
 * share one XmlSerializer, which is created on first use. Any exception is logged and returned as
 * null rather than thrown, so callers must treat null as "no layout".
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ActiproSoftware.UI.Avalonia.Controls.Docking.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers;

internal static class ActiproDockLayoutFile
{
    /// <summary>
    /// Extra known types for the serializer, so each of these layout node classes can be read and
    /// written where the layout tree refers to a base type.
    /// </summary>
    private static readonly Type[] NodeTypes =
    [
        typeof(XmlAutoHideContainers),
        typeof(XmlAutoHideTabStrip),
        typeof(XmlDockHost),
        typeof(XmlDockingWindowBreadcrumb),
        typeof(XmlDocumentWindow),
        typeof(XmlDocumentWindowReference),
        typeof(XmlSplitContainer),
        typeof(XmlStandardMdiHost),
        typeof(XmlTabbedMdiContainer),
        typeof(XmlTabbedMdiHost),
        typeof(XmlToolWindow),
        typeof(XmlToolWindowContainer),
        typeof(XmlToolWindowReference),
        typeof(XmlWorkspace)
    ];

    private static XmlSerializer _serializer;

    public static XmlDockSiteLayout Read(string xml)
    {
        // Empty or whitespace-only input returns null without logging anything.
        if (string.IsNullOrWhiteSpace(xml))
        {
            return null;
        }

        try
        {
            // The ??= builds the serializer once and reuses it for every later Read or Write call.
            XmlSerializer serializer = _serializer ??= new(typeof(XmlDockSiteLayout), NodeTypes);
            using StringReader reader = new(xml);

            return serializer.Deserialize(reader) as XmlDockSiteLayout;
        }
        catch (Exception ex)
        {
            IServiceExtensions.Instance.LogSilentErrorWithoutErrorHandling(ex);
            return null;
        }
    }

    /// <summary>
    /// A failed serialization returns null, the same way a failed Read does.
    /// </summary>
    public static string Write(XmlDockSiteLayout layout)
    {
        try
        {
            XmlSerializer serializer = _serializer ??= new(typeof(XmlDockSiteLayout), NodeTypes);
            using StringWriter writer = new();

            serializer.Serialize(writer, layout);

            return writer.ToString();
        }
        catch (Exception ex)
        {
            IServiceExtensions.Instance.LogSilentErrorWithoutErrorHandling(ex);
            return null;
        }
    }
}
