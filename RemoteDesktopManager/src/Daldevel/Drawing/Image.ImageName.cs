namespace Daldevel.Drawing
{
    public partial class Image
    {
        /// <summary>
        /// The name of the art, under the name the front end reads (NSImage.ImageNamed).
        /// </summary>
        public string ImageName => Name;
    }
}
