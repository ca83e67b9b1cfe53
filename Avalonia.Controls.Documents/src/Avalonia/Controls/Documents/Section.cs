using System;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.LogicalTree;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    ///     Provides a block element that represents a grouping of
    ///     block content for Avalonia formatting tasks.
    /// </summary>
    /// <remarks>
    ///     Section elements may contain other Section elements, as well as
    ///     instances of the Block types Paragraph, List, Table
    ///     and BlockUIContainer.  A Section element represents
    ///     an in-memory text structure that can be attached
    ///     to a flow content container;
    ///     such as a FlowDocument.
    /// </remarks>
    public class Section : Block, IAddChild<Block>, IAddChild<Avalonia.Controls.Control>, IChildIndexProvider
    {
        /// <summary>
        ///     Identifies the <see cref="PageWidth" /> property.
        /// </summary>
        public static readonly StyledProperty<double> PageWidthProperty = FlowDocument.PageWidthProperty.AddOwner<Section>();
        /// <summary>The page height; see <see cref="PageHeightProperty" />.</summary>
        public static readonly StyledProperty<double> PageHeightProperty = FlowDocument.PageHeightProperty.AddOwner<Section>();
        /// <summary>The document page padding; see <see cref="PagePaddingProperty" />.</summary>
        public static readonly StyledProperty<Thickness> PagePaddingProperty = FlowDocument.PagePaddingProperty.AddOwner<Section>();
        /// <summary>The default page header; see <see cref="HeaderProperty" />.</summary>
        public static readonly StyledProperty<PageBand?> HeaderProperty = AvaloniaProperty.Register<Section, PageBand?>(nameof(Header));
        /// <summary>The first-page header override; see <see cref="FirstPageHeaderProperty" />.</summary>
        public static readonly StyledProperty<PageBand?> FirstPageHeaderProperty =
            AvaloniaProperty.Register<Section, PageBand?>(nameof(FirstPageHeader));
        /// <summary>The default page footer; see <see cref="FooterProperty" />.</summary>
        public static readonly StyledProperty<PageBand?> FooterProperty = AvaloniaProperty.Register<Section, PageBand?>(nameof(Footer));
        /// <summary>The first-page footer override; see <see cref="FirstPageFooterProperty" />.</summary>
        public static readonly StyledProperty<PageBand?> FirstPageFooterProperty =
            AvaloniaProperty.Register<Section, PageBand?>(nameof(FirstPageFooter));

        /// <summary>
        ///     The <see cref="PageBandRole"/> × <see cref="PageBandRule"/> grid the four page-band
        ///     properties above map onto; see <see cref="GetPageBandProperty"/> for the index
        ///     formula.
        /// </summary>
        private static readonly StyledProperty<PageBand?>[] _pageBandProperties =
        {
            HeaderProperty, FooterProperty, FirstPageHeaderProperty, FirstPageFooterProperty,
        };
        /// <summary>
        /// Created on first access through Blocks; GetTextLength and RemovePageBand read the field
        /// directly, so a section whose blocks were never touched reports length 0 and has no
        /// nested sections to visit.
        /// </summary>
        private BlockCollection? _blocks;
        /// <summary>
        ///     The page-band cross-references read off the loaded model, pending resolution
        ///     against the document's <see cref="FlowDocument.PageBands"/> collection.
        /// </summary>
        private PageBandReferences? _pendingPageBandRefs;

        /// <summary>
        ///     Registers the property flags of the Section properties.
        /// </summary>
        static Section()
        {
            // All page geometry and page-band properties get the same Dirty flag; a new page
            // property added to this class needs a matching line here.
            PropertyValueStore.Set(PageWidthProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(PageHeightProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(PagePaddingProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(HeaderProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(FirstPageHeaderProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(FooterProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(FirstPageFooterProperty, AttachmentFlags.Dirty);
        }

        /// <summary>
        ///     Gets the blocks of this section.
        /// </summary>
        public BlockCollection Blocks => _blocks ??= new(this);

        /// <summary>
        ///     The page width of this section.
        /// </summary>
        public double PageWidth
        {
            get => GetValue(PageWidthProperty);
            set => SetValue(PageWidthProperty, value);
        }

        /// <summary>
        ///     The page height of this section.
        /// </summary>
        public double PageHeight
        {
            get => GetValue(PageHeightProperty);
            set => SetValue(PageHeightProperty, value);
        }

        /// <summary>
        ///     The page padding of this section.
        /// </summary>
        public Thickness PagePadding
        {
            get => GetValue(PagePaddingProperty);
            set => SetValue(PagePaddingProperty, value);
        }

        /// <summary>Whether this section sets any page geometry of its own.</summary>
        internal bool HasPageSetup => !GetPageSetup().IsEmpty;
        /// <summary>
        /// Prefers the text document's owner back-reference and falls back to walking logical
        /// parents. A null result means the section is detached, and ValidatePageBandChange then
        /// skips both the ownership check and the registration.
        /// </summary>
        private FlowDocument? FindParentFlowDocument()
        {
            if (TextDocument?.OwnerFlowDocument is { } backRef)
                return backRef;
            for (ILogical? current = ((ILogical)this).LogicalParent; current is not null; current = current.LogicalParent)
            {
                if (current is FlowDocument flowDocument)
                    return flowDocument;
            }
            return null;
        }
        /// <inheritdoc />
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            // Validation runs after the base handler. A rejected change is reverted with SetValue,
            // which re-enters this method with the old value.
            ValidatePageBandChange(this, change, FindParentFlowDocument());
        }

        /// <inheritdoc />
        internal override void MaterializeText(TextDocument document)
        {
            // The base text is materialized first. Unowned local bands are then registered, and
            // only after that are pending ids resolved, because resolution can only find bands
            // already in the document's PageBands.
            base.MaterializeText(document);
            if (document.OwnerFlowDocument is { } parentFlowDocument)
            {
                RegisterPageBands(this, parentFlowDocument);
                ApplyPendingPageBands(parentFlowDocument);
            }
        }
        /// <inheritdoc />
        internal override void OnDocumentChanged(TextDocument document)
        {
            // Only pending ids are resolved here; local bands are not re-registered on a document
            // change.
            if (document.OwnerFlowDocument is { } parentFlowDocument)
                ApplyPendingPageBands(parentFlowDocument);
        }

        /// <summary>
        ///     The page-band cross-references still waiting to be resolved against a document.
        /// </summary>
        /// <summary>
        ///     The page-band cross-references a loaded section carries, kept until they are
        ///     resolved against the owning document.
        /// </summary>
        internal PageBandReferences PageBandReferences
        {
            get => _pendingPageBandRefs ?? GetPageBandReferences();
            set => _pendingPageBandRefs = value;
        }

        internal static void RestorePageBandReferences(AvaloniaObject section, PageBandReferences references, FlowDocument document) =>
            ResolvePageBands(section, references, document);

        internal PageBandReferences? PendingPageBandReferences
        {
            get => _pendingPageBandRefs;
            set => _pendingPageBandRefs = value;
        }

        /// <summary>
        ///     The page geometry explicitly set on this section; unset or NaN values stay empty.
        /// </summary>
        internal SectionPageSetup GetPageSetup()
        {
            var setup = default(SectionPageSetup);
            // Only a local value counts, so a width inherited or defaulted from FlowDocument
            // leaves the slot null. A value explicitly set to NaN is also treated as unset.
            setup.PageWidth = IsSet(PageWidthProperty) && !double.IsNaN(PageWidth) ? (double?)PageWidth : null;
            setup.PageHeight = IsSet(PageHeightProperty) && !double.IsNaN(PageHeight) ? (double?)PageHeight : null;
            // Padding has no NaN filter; any explicitly set Thickness counts, including one of all
            // zeros.
            setup.PagePadding = IsSet(PagePaddingProperty) ? (Thickness?)PagePadding : null;
            return setup;
        }

        /// <summary>
        ///     The page-band cross-references, read off the local
        ///     <see cref="HeaderProperty"/>/<see cref="FirstPageHeaderProperty"/>/
        ///     <see cref="FooterProperty"/>/<see cref="FirstPageFooterProperty"/> values, or the
        ///     pending unresolved ones while a parsed document is still attaching.
        /// </summary>
        internal PageBandReferences GetPageBandReferences()
        {
            // The default value holds no slots, so a section without bands yields an empty set of
            // references.
            var result = default(PageBandReferences);
            foreach (var (role, rule) in PageBandReferences.Slots)
            {
                var local = GetValue(GetPageBandProperty(role, rule));
                // A local band's Id takes precedence; a pending id is used only for a slot whose
                // local value is null.
                var id = local?.Id ?? _pendingPageBandRefs?[role, rule];
                if (id is { } resolvedId)
                    result = result.With(role, rule, resolvedId);
            }
            return result;
        }

        /// <summary>
        ///     Applies page-band references to
        ///     <see cref="HeaderProperty"/>-family local values, resolving each id against
        ///     the document's <see cref="FlowDocument.PageBands"/> collection — unresolvable
        ///     ids are skipped.
        /// </summary>
        internal static void ResolvePageBands(AvaloniaObject section, PageBandReferences references, FlowDocument document)
        {
            foreach (var (role, rule) in PageBandReferences.Slots)
            {
                if (references[role, rule] is not { } id)
                    continue;
                // An id not present in the document leaves the slot's current value unchanged
                // rather than clearing it.
                var pageBand = document.PageBands.Find(id);
                if (pageBand is null)
                    continue;
                // On a Section this SetValue raises OnPropertyChanged, so each resolved band is
                // validated again.
                section.SetValue(GetPageBandProperty(role, rule), pageBand);
            }
        }

        /// <summary>
        ///     Resolves the pending section-level page-band references against the now-known
        ///     document and clears them.
        /// </summary>
        internal void ApplyPendingPageBands(FlowDocument document)
        {
            if (_pendingPageBandRefs is not { } references)
                return;
            // Cleared before resolving, so re-entrant property changes or a later document change
            // never resolve the same references twice. Ids that fail to resolve are dropped, not
            // retried.
            _pendingPageBandRefs = null;
            ResolvePageBands(this, references, document);
        }

        /// <summary>
        /// Clears this section's slots that hold the removed band, then recurses only into child
        /// blocks that are Sections.
        /// </summary>
        internal void RemovePageBand(PageBand removed)
        {
            ClearPageBandReferences(this, removed);
            if (_blocks is null)
                return;
            foreach (var block in _blocks)
                if (block is Section nested)
                    nested.RemovePageBand(removed);
        }

        /// <summary>
        ///     Maps a page-band slot's <see cref="PageBandRole"/>/<see cref="PageBandRule"/>
        ///     pair onto the matching <see cref="Section"/> property. The index mirrors the
        ///     order of <see cref="_pageBandProperties"/>.
        /// </summary>
        internal static StyledProperty<PageBand?> GetPageBandProperty(PageBandRole role, PageBandRule rule)
        {
            // FirstPage adds 2 and Footer adds 1: Header 0, Footer 1, FirstPageHeader 2,
            // FirstPageFooter 3. Any other rule maps to the default pair, and any other role maps
            // to the header.
            var index = (rule == PageBandRule.FirstPage ? 2 : 0) + (role == PageBandRole.Footer ? 1 : 0);
            return _pageBandProperties[index];
        }

        /// <summary>
        ///     Whether the given property is one of the four page-band properties.
        /// </summary>
        internal static bool IsPageBandProperty(AvaloniaProperty property)
        {
            foreach (var pageBandProperty in _pageBandProperties)
                if (ReferenceEquals(property, pageBandProperty))
                    return true;
            return false;
        }

        /// <summary>
        ///     Validates a page-band property change: page bands cannot reference page bands,
        ///     bands of another document are rejected, and bands without an owner are added to
        ///     the document.
        /// </summary>
        internal static void ValidatePageBandChange(
            AvaloniaObject section, AvaloniaPropertyChangedEventArgs change, FlowDocument? document)
        {
            // A null new value (clearing a slot) and changes to non-band properties pass without
            // any checks.
            if (change.NewValue is not PageBand pageBand || !IsPageBandProperty(change.Property))
                return;
            // The parameter is an AvaloniaObject so a PageBand can run the same validation. The
            // old value is restored before throwing, so the slot never keeps the rejected band.
            if (section is PageBand)
            {
                // Page bands cannot reference page bands.
                section.SetValue(change.Property, change.OldValue);
                throw new InvalidOperationException("A page band cannot reference page bands.");
            }
            // An owned band is accepted only when Initialize succeeds for this document. With no
            // document found, an owned band passes here and is checked later by RegisterPageBands
            // at materialization.
            if (pageBand.HasOwner && document is not null && !pageBand.Initialize(document))
            {
                // Revert first so the section doesn't carry a reference to an unregistered band.
                section.SetValue(change.Property, change.OldValue);
                throw new InvalidOperationException("The page band belongs to another document; add it to this document's PageBands first.");
            }
            // On a detached section an unowned band stays unregistered until RegisterPageBands
            // runs.
            if (!pageBand.HasOwner && document is not null)
                document.PageBands.Add(pageBand);
        }

        /// <summary>
        ///     Throws when the page band belongs to another document than the given one.
        /// </summary>
        internal static void ValidatePageBandOwner(PageBand? pageBand, FlowDocument? document)
        {
            if (pageBand is not null && pageBand.HasOwner && document is not null && !pageBand.Initialize(document))
                throw new InvalidOperationException("The page band belongs to another document; add it to this document's PageBands first.");
        }

        /// <summary>
        ///     Clears any page-band value referencing the given page band; called when the page
        ///     band is removed from a document.
        /// </summary>
        internal static void ClearPageBandReferences(AvaloniaObject section, PageBand pageBand)
        {
            // Matches by reference, so other bands with the same content are untouched. Setting
            // null re-enters validation, which returns early on null.
            foreach (var property in _pageBandProperties)
                if (ReferenceEquals(section.GetValue(property), pageBand))
                    section.SetValue(property, null);
        }

        /// <summary>
        ///     Adds any page band without an owner referenced by the section to the document's
        ///     <see cref="FlowDocument.PageBands"/> collection.
        /// </summary>
        internal static void RegisterPageBands(AvaloniaObject section, FlowDocument document)
        {
            foreach (var property in _pageBandProperties)
            {
                var local = section.GetValue(property);
                if (local is not null)
                {
                    // Throws on the first foreign band; bands in earlier slots of the loop have
                    // already been added by then.
                    ValidatePageBandOwner(local, document);
                    if (!local.HasOwner)
                        document.PageBands.Add(local);
                }
            }
        }
        #region Page bands

        /// <summary>
        ///     The default page header.
        /// </summary>
        public PageBand? Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        /// <summary>
        ///     The first-page header override.
        /// </summary>
        public PageBand? FirstPageHeader
        {
            get => GetValue(FirstPageHeaderProperty);
            set => SetValue(FirstPageHeaderProperty, value);
        }
        /// <summary>
        ///     The default page footer.
        /// </summary>
        public PageBand? Footer
        {
            get => GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }
        /// <summary>
        ///     The first-page footer override.
        /// </summary>
        public PageBand? FirstPageFooter
        {
            get => GetValue(FirstPageFooterProperty);
            set => SetValue(FirstPageFooterProperty, value);
        }

        #endregion Page bands

        /// <summary>
        ///     Occurs after a child index changes in the <see cref="Blocks"/> collection.
        /// </summary>
        public event EventHandler<ChildIndexChangedEventArgs>? ChildIndexChanged;

        /// <summary>
        ///     Returns the child index for the provided <paramref name="child"/>, or -1 if the <paramref name="child"/>
        ///     does not exist in the <see cref="Blocks"/> collection.
        /// </summary>
        /// <param name="child">The child control to get the index for.</param>
        /// <returns>The index of the child; or -1 if it's not in the <see cref="Blocks"/> collection.</returns>
        public int GetChildIndex(ILogical child)
        {
            // A Block is looked up directly by its position in Blocks.
            if (child is Block textBlock && Blocks.Contains(textBlock))
                return Blocks.IndexOf(textBlock);
            // A Control is found through its BlockUIContainer wrapper, and the index returned is
            // that container's position.
            if (child is Avalonia.Controls.Control control 
                && Blocks.FirstOrDefault(x => x is BlockUIContainer b && b.Child == control) is { } bl)
                return Blocks.IndexOf(bl);
            return -1;
        }

        /// <summary>
        ///     Gets the total count from the <see cref="Blocks"/> collection.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns>True, always.</returns>
        public bool TryGetTotalCount(out int count)
        {
            // Blocks is created on demand, so this always succeeds; an empty section gives 0.
            count = Blocks.Count;
            return true;
        }

        #region IAddChild<Block> and IAddChild<Control> implementation

        void IAddChild<Block>.AddChild(Block child)
        {
            Blocks.Add(child);
            // Any addition reports a full index reset rather than a single changed index.
            ChildIndexChanged?.Invoke(this, ChildIndexChangedEventArgs.ChildIndexesReset);
        }

        void IAddChild<Avalonia.Controls.Control>.AddChild(Avalonia.Controls.Control child)
        {
            // Controls are stored wrapped in a BlockUIContainer, which GetChildIndex relies on.
            Blocks.Add(new BlockUIContainer(child));
            ChildIndexChanged?.Invoke(this, ChildIndexChangedEventArgs.ChildIndexesReset);
        }

        #endregion IAddChild<Block> and IAddChild<Control> implementation
        
        /// <summary>The text length of the <see cref="Blocks"/> sub-tree.</summary>
        internal override int GetTextLength() => _blocks?.GetTotalLength() ?? 0;
        /// <inheritdoc />
        protected override void MaterializePendingChildren() => Blocks.SyncToDocument();
    }
}
