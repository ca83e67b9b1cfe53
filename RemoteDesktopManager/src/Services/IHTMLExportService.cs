/*
 * Declares a service contract whose members return strings built from connections, table data,
 * nullable dates and images, plus two methods that take a caller's StringBuilder instead of
 * returning text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IHtmlExportService : IService
    {
        Color ActionButtonColor { get; }
        string Export(List<Connection> connections, string title, HtmlExportParameters parameters);
        string GetImageFromConnection(Connection connection);
        /// <summary>
        /// rows is a jagged array, so each row can hold a different number of cells than cols;
        /// showWhenNoData is false when omitted.
        /// </summary>
        string GetRowTable(string[] cols, string[][] rows, bool showWhenNoData = false);
        string GetRowValueDate(DateTime? dateTime, bool longDateFormat = false);
        string GetRowValueDateAgo(DateTime? dateTime, bool isUtc, bool addSuffix);
        string ImageToBase64WithHtmlTag(Image image);
        string ToDateString(DateTime? dateTime);
        void WriteItemContentEnd(StringBuilder div);
        void WriteItemContentStart(string htmlStyleName, StringBuilder div);

    }
}
