/*
 * Lists document kinds with fixed numbers 0 to 19, so stored values keep their meaning if members
 * are reordered.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum DocumentConnectionType
    {
        /// <summary>
        /// Default is 0, the value an unset field holds.
        /// </summary>
        Default = 0,
        Word = 1,
        Excel = 2,
        PowerPoint = 3,
        Image = 4,
        Visio = 5,
        OneNote = 6,
        PDF = 7,
        Certificate = 8,
        Text = 9,
        PhoneBook = 10,
        PrivateKey = 11,
        Email = 12,
        Spreadsheet = 13,
        RichText = 14,
        Video = 15,
        Html = 16,
        HtmlEditor = 17,
        DataSourceConfiguration = 18,
        TextPlain = 19
    }
}
