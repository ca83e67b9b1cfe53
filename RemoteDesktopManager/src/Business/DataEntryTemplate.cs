/*
 * Holds a data entry template: name, group, image, mapping, login type, URLs, and the names or IDs
 * of the HTML login form's user, password and submit elements.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using Daldevel.Drawing;

    public class DataEntryTemplate
    {
        public DataEntryTemplate(string name, string mapping, string url, DataEntryTemplateGroup groupType, Image image)
        {
            Group = groupType;
            Image = image;
            Mapping = mapping;
            Name = name;
            // The single url becomes a one-element array; supporting more URLs means assigning a
            // new array to Urls.
            Urls = new[] { url };
        }

        public DataEntryTemplateGroup Group { get; set; }

        /// <summary>
        /// The constructor leaves the three HTML fields null and LoginType at its default value.
        /// </summary>
        public string HtmlPasswordNameOrID { get; set; }

        public string HtmlSubmitNameOrID { get; set; }

        public string HtmlUserNameOrID { get; set; }

        public Image Image { get; set; }
        public DataEntryLoginType LoginType { get; set; }

        public string Mapping { get; set; }

        public string Name { get; set; }

        public string[] Urls { get; set; }
    }
}
