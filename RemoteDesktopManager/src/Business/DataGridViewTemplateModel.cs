/*
 * Carries a titled grid for a template: column headers, rows of cell strings, an image and a
 * filename.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataGridViewTemplateModel
    {
        public string Filename;
        public string[] Headers;
        public string Image;
        public string[][] Rows;
        public string SubTitle;
        public string Title;
    }
}
