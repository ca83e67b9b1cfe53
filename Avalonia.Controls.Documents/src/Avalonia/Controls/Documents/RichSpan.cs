using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// An inline that groups other inlines.
    /// </summary>
    public class RichSpan : RichInline, IAddChild<RichInline>, IAddChild<string>
    {
        private RichInlineCollection? _inlines;

        /// <summary>
        /// Gets the child inlines.
        /// </summary>
        [Content]
        public RichInlineCollection Inlines => _inlines ??= new RichInlineCollection(this);

        void IAddChild<RichInline>.AddChild(RichInline inline) => Inlines.Add(inline);

        void IAddChild<string>.AddChild(string text) => Inlines.Add(new RichRun(text));

        internal override int GetTextLength() => _inlines?.GetTotalLength() ?? 0;

        protected override void MaterializePendingChildren() => Inlines.SyncToDocument();
    }
}
