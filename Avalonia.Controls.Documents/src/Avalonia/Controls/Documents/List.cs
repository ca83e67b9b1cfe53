using System;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Represents a list, which can contain ordered or unordered <see cref="ListItem"/> elements.
    /// </summary>
    public class List : Block, IAddChild
    {
        /// <summary>
        /// Defines the <see cref="MarkerStyle"/> property.
        /// </summary>
        public static readonly StyledProperty<TextMarkerStyle> MarkerStyleProperty =
             AvaloniaProperty.Register<List, TextMarkerStyle>(nameof(MarkerStyle), TextMarkerStyle.Disc);

        /// <summary>
        /// Defines the <see cref="MarkerOffset"/> property.
        /// </summary>
        public static readonly StyledProperty<double> MarkerOffsetProperty =
             AvaloniaProperty.Register<List, double>(nameof(MarkerOffset), double.NaN);

        /// <summary>
        /// Defines the <see cref="MarkerAlignment"/> property.
        /// </summary>
        public static readonly StyledProperty<TextAlignment> MarkerAlignmentProperty =
             AvaloniaProperty.Register<List, TextAlignment>(nameof(MarkerAlignment));

        /// <summary>
        /// Defines the <see cref="StartIndex"/> property.
        /// </summary>
        public static readonly StyledProperty<int> StartIndexProperty =
            AvaloniaProperty.Register<List, int>(nameof(StartIndex), 1, coerce: CoerceStartIndex);

        /// <summary>
        /// All four marker properties are flagged Locked in the property value store.
        /// </summary>
        static List()
        {
            PropertyValueStore.Set(MarkerStyleProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(MarkerOffsetProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(MarkerAlignmentProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(StartIndexProperty, AttachmentFlags.Locked);
        }

        private RichTextElementCollection<ListItem>? _listItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="List"/> class.
        /// </summary>
        public List()
        {
        }

        /// <summary>
        /// Gets a collection of child <see cref="ListItem"/> elements.
        /// </summary>
        public RichTextElementCollection<ListItem> ListItems
        {
            // Created on first access, so GetTextLength can report 0 without allocating a
            // collection.
            get { return _listItems ??= new RichTextElementCollection<ListItem>(this); }
        }

        /// <summary>
        /// Gets or sets a visualized style of the list marker.  A default value is <see cref="F:Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Disc" />.
        /// </summary>
        public TextMarkerStyle MarkerStyle
        {
            get { return GetValue(MarkerStyleProperty); }
            set { SetValue(MarkerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the offset between a position of the marker and the first block of <see cref="ListItem" />.
        /// </summary>
        /// <remarks>
        /// This value overrides the value specified as <see cref="P:Avalonia.Controls.Documents.List.MarkerAlignment" />.
        /// </remarks>
        /// <value>The default value is <see langword="NaN" />.</value>
        public double MarkerOffset
        {
            get { return GetValue(MarkerOffsetProperty); }
            set { SetValue(MarkerOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment of the list marker.
        /// </summary>
        /// <remarks>
        /// This value is ignored when <see cref="P:Avalonia.Controls.Documents.List.MarkerOffset" />is not <see langword="NaN" />.
        /// </remarks>
        /// <value>The default value is <see cref="F:Avalonia.Media.TextAlignment.Left" />.</value>
        public TextAlignment MarkerAlignment
        {
            get { return GetValue(MarkerAlignmentProperty); }
            set { SetValue(MarkerAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value where numerical numbering for the marker begins in a list. A default value is <c>1</c>.
        /// </summary>
        public int StartIndex
        {
            get { return GetValue(StartIndexProperty); }
            set { SetValue(StartIndexProperty, value); }
        }

        /// <summary>
        /// Numbering never starts below 1; for example, 0 or -5 becomes 1.
        /// </summary>
        private static int CoerceStartIndex(AvaloniaObject instance, int value)
        {
            return Math.Max(1, value);
        }

        /// <summary>
        /// Any value that is not a ListItem is silently ignored.
        /// </summary>
        void IAddChild.AddChild(object value)
        {
            if (value is ListItem listItem)
                ListItems.Add(listItem);
        }

        /// <summary>
        /// An empty or never-touched list has length 0.
        /// </summary>
        internal override int GetTextLength() => _listItems?.GetTotalLength() ?? 0;

        /// <summary>
        /// Accessing ListItems here creates the collection if needed before syncing it to the
        /// document.
        /// </summary>
        protected override void MaterializePendingChildren()
        {
            ListItems.SyncToDocument();
        }
    }
}
