/*
 * A grid cell that shows a line of text as an RDMWebLink that is non-editable, non-selectable and
 * has no background. The cell height defaults to 17 points; only the three-argument constructor
 * sets another value.
 */
using Client.Controls;
using ObjCRuntime;

namespace Daldevel.UIGrid
{
    public class UIWebLinkCell : UICell
    {
        private const float DEFAULT_HEIGHT = 17f;

        /// <summary>
        /// Backing value for Height, set once by Initialize from the constructor arguments.
        /// </summary>
        private float height;

        public UIWebLinkCell(string text) => Initialize(text, DEFAULT_HEIGHT);

        public UIWebLinkCell(string text, float width) : base(width)
        {
            Initialize(text, DEFAULT_HEIGHT);
        }

        public UIWebLinkCell(string text, float width, float height) : base(width)
        {
            Initialize(text, height);
        }

        public override float Height => height;
        public override AppKit.NSView NativeView => NativeWebLink;

        public RDMWebLink NativeWebLink { get; private set; }

        private void Initialize(string text, float height)
        {
            RDMWebLink webLink = new RDMWebLink();
            webLink.StringValue = text;
            webLink.Editable = false;
            webLink.Selectable = false;
            webLink.DrawsBackground = false;
            webLink.TranslatesAutoresizingMaskIntoConstraints = false;

            NativeWebLink = webLink;
            this.height = height;

            TopPadding = 3f;
            RightPadding = 8f;
        }
    }
}
