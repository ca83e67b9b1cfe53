using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway to the HTML export service; helpers format values for exported rows.
    /// </summary>
    static class HtmlExportManager
    {
        internal static Color ActionButtonColor => Kernel.HtmlExportService.ActionButtonColor;

        internal static string GetImageFromConnection(Connection connection) => Kernel.HtmlExportService.GetImageFromConnection(connection);

        /// <summary>
        /// A nullable date is passed through, so the service handles a missing date. The short
        /// format is the default.
        /// </summary>
        internal static string GetRowValueDate(DateTime? dateTime, bool longDateFormat = false) => Kernel.HtmlExportService.GetRowValueDate(dateTime, longDateFormat);

        internal static string ImageToBase64WithHtmlTag(Image image) => Kernel.HtmlExportService.ImageToBase64WithHtmlTag(image);

        /// <summary>
        /// By default the time is treated as not UTC and the suffix is added.
        /// </summary>
        internal static string GetRowValueDateAgo(DateTime? dateTime, bool isUtc = false, bool addSuffix = true) => Kernel.HtmlExportService.GetRowValueDateAgo(dateTime, isUtc, addSuffix);

        internal static string Export(List<Connection> connections, string exportPath, HtmlExportParameters parameters) => Kernel.HtmlExportService.Export(connections, exportPath, parameters);

        /// <summary>
        /// The page shown in place of a sealed entry's export: only that the entry is sealed.
        /// </summary>
        internal static string Sealed(ConnectionEngine engine, Connection connection, HtmlExportParameters parameters)
            => "<html><body><p>" + System.Net.WebUtility.HtmlEncode(string.Format(Properties.MsgResources.TheEntryXIsSealed, connection?.Name)) + "</p></body></html>";
    }
}
