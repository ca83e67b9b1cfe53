using System;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A header or footer: a document of its own, shown at the top or bottom of the pages its
    /// <see cref="Rule"/> selects. It wraps the text model's <see cref="TextPageBand"/>, which is created
    /// on first use.
    /// </summary>
    public class PageBand : FlowDocument
    {
        private TextPageBand? _band;
        private PageBandRole _role;
        private PageBandRule _rule = PageBandRule.Default;

        public PageBand() : base(TextDocumentNodeKind.PageBand)
        {
        }

        /// <summary>
        /// Makes a band of the given body document.
        /// </summary>
        public PageBand(TextDocument document) : base(TextDocumentNodeKind.PageBand)
        {
            Link(new TextPageBand(document ?? throw new ArgumentNullException(nameof(document)), _role, _rule));
        }

        internal PageBand(TextPageBand band) : base(TextDocumentNodeKind.PageBand)
        {
            Link(band);
        }

        /// <summary>
        /// Gets the text model's band, or null until it is created.
        /// </summary>
        internal TextPageBand? Band => _band;

        public Guid Id => EnsureBand().Id;

        public PageBandRole Role
        {
            get => _band?.Role ?? _role;
            set
            {
                _role = value;
                if (_band is not null)
                    _band.Role = value;
            }
        }

        public PageBandRule Rule
        {
            get => _band?.Rule ?? _rule;
            set
            {
                _rule = value;
                if (_band is not null)
                    _band.Rule = value;
            }
        }

        /// <summary>
        /// True when the band belongs to a document.
        /// </summary>
        internal bool HasOwner => _band?.Owner is not null || Parent is FlowDocument;

        /// <summary>
        /// True when the band belongs to <paramref name="document"/>.
        /// </summary>
        internal bool Initialize(FlowDocument document) =>
            ReferenceEquals(Parent, document)
            || (_band?.Owner is { } owner && ReferenceEquals(owner, document.RawTextDocument));

        /// <summary>
        /// Gets the text model's band, creating it with this band's body on first use.
        /// </summary>
        internal TextPageBand EnsureBand()
        {
            if (_band is null)
                Link(new TextPageBand(TextDocument, _role, _rule));
            return _band!;
        }

        private void Link(TextPageBand band)
        {
            _band = band;
            band.Tag = this;
            _role = band.Role;
            _rule = band.Rule;
            if (RawTextDocument is null)
                AttachTextDocument(band.Document);
        }
    }
}
