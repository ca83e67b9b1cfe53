using Avalonia.Collections;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.LogicalTree;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Base of the elements of a <see cref="FlowDocument"/> (blocks, inlines, list items, table parts).
    /// While the element is placed in a document, its node in the document's text tree
    /// (<see cref="Model"/>) holds its text and children; before that, its collections hold them.
    /// </summary>
    public abstract class RichTextElement : TextElement, IDocumentAttachment, IHasLogicalChildren
    {
        private TextDocument? _document;
        private TextNode? _model;

        /// <summary>
        /// Gets the document this element is placed in, or null.
        /// </summary>
        public TextDocument? TextDocument => _document;

        /// <summary>
        /// Gets the node of the document's text tree that this element owns, or null.
        /// </summary>
        internal TextNode? Model => _model;

        /// <summary>
        /// Gets whether the element's node belongs to a document's tree.
        /// </summary>
        public bool IsAttachedToDocument => _document is not null && _model is not null;

        TextNode IDocumentAttachment.Caret => _model!;

        TextDocument IDocumentAttachment.TextDocument => _document!;

        IAvaloniaList<ILogical> IHasLogicalChildren.LogicalChildren => LogicalChildren;

        /// <summary>
        /// The collection that holds this element while it is not placed in a document.
        /// </summary>
        internal IRichTextVisitor? Host { get; set; }

        /// <summary>
        /// Gets the parent element.
        /// </summary>
        public new RichTextElement? Parent
        {
            get => base.Parent as RichTextElement;
            internal set
            {
                if (ReferenceEquals(base.Parent, value))
                    return;
                if (base.Parent is not null)
                    ((ISetLogicalParent)this).SetParent(null);
                if (value is not null)
                    ((ISetLogicalParent)this).SetParent(value);
            }
        }

        /// <summary>
        /// Gets a pointer at the start of the element's content, or null while it is not placed.
        /// </summary>
        public TextPointer? ContentStart => _model is { } node && _document is { } document ? document.CreateStartPointer(node) : null;

        /// <summary>
        /// Gets a pointer at the end of the element's content, or null while it is not placed.
        /// </summary>
        public TextPointer? ContentEnd => _model is { } node && _document is { } document ? document.CreateEndPointer(node) : null;

        /// <summary>
        /// Gets the range of the element's content, or null while it is not placed.
        /// </summary>
        public TextRange? ContentRange => ContentStart is { } start && ContentEnd is { } end ? new TextRange(start, end) : null;

        /// <summary>
        /// The element's logical children (child elements, hosted controls, table columns).
        /// </summary>
        internal IAvaloniaList<ILogical> ChildCollection => LogicalChildren;

        /// <summary>
        /// The length of the element's text: its node's while it is placed, else its own.
        /// </summary>
        internal int ContentLength => _model?.Length ?? GetTextLength();

        /// <summary>
        /// Lets go of a child whose node left this element's node.
        /// </summary>
        internal void RemoveChild(RichTextElement child)
        {
            if (ReferenceEquals(child.Parent, this))
                child.Parent = null;
        }

        /// <summary>
        /// Gives <paramref name="sibling"/>, split off from this element, this element's local values.
        /// </summary>
        internal void AddChildElement(RichTextElement sibling)
        {
            foreach (var property in AvaloniaPropertyRegistry.Instance.GetRegistered(this))
            {
                if (!property.IsDirect && !property.IsReadOnly && IsSet(property)
                    && AvaloniaPropertyRegistry.Instance.IsRegistered(sibling, property))
                    sibling.SetValue(property, GetValue(property));
            }
            foreach (var property in AvaloniaPropertyRegistry.Instance.GetRegisteredAttached(GetType()))
            {
                if (IsSet(property))
                    sibling.SetValue(property, GetValue(property));
            }
        }

        internal virtual void Attach(TextDocument document, TextNode node)
        {
            _document = document;
            _model = node;
            Host = null;
        }

        internal virtual void Detach()
        {
            _model = null;
            _document = null;
        }

        /// <summary>
        /// Moves what the element holds locally (its text, its children) into the document.
        /// </summary>
        internal virtual void MaterializeText(TextDocument document) => MaterializePendingChildren();

        protected virtual void MaterializePendingChildren()
        {
        }

        internal virtual void OnDocumentChanged(TextDocument document)
        {
        }

        /// <summary>
        /// Copies the element's content out of the document before its node is removed.
        /// </summary>
        internal virtual void LoadContent()
        {
        }

        /// <summary>
        /// Drops what the element keeps of the document once its node is gone.
        /// </summary>
        internal virtual void ReleaseContent()
        {
        }

        /// <summary>
        /// The length of the text the element holds while it is not placed in a document.
        /// </summary>
        internal virtual int GetTextLength() => 0;

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (_document is not null && _model is not null && change.Property != ParentProperty)
                _document.RaisePropertyChanged(this, change);
        }
    }
}
