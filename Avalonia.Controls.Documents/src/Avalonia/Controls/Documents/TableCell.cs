using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{

    /// <summary>
    ///     TableCell represents the content contained in a single table cell.
    /// </summary>
    public class TableCell : RichTextElement, IAddChild<Block>, IAddChild<Avalonia.Controls.Control>
    {
        /// <summary>
        /// Created on first access through Blocks; GetTextLength reads the field, so an untouched
        /// cell reports length 0.
        /// </summary>
        private BlockCollection? _blocks;

        /// <summary>
        ///     The DependencyProperty for the TableCell.ColumnSpan property.
        /// </summary>
        public static readonly StyledProperty<int> ColumnSpanProperty =
            AvaloniaProperty.Register<TableCell, int>(nameof(ColumnSpan), 1, coerce: CoerceColumnSpan);

        /// <summary>
        ///     The DependencyProperty for the TableCell.RowSpan property.
        /// </summary>
        public static readonly StyledProperty<int> RowSpanProperty =
            AvaloniaProperty.Register<TableCell, int>(nameof(RowSpan), 1, coerce: CoerceRowSpan);

        /// <summary>
        ///     The DependencyProperty for the TableCell.Padding property.
        /// </summary>
        /// <seealso cref="Block.PaddingProperty" />
        public static readonly StyledProperty<Thickness> PaddingProperty = Block.PaddingProperty.AddOwner<TableCell>();

        /// <summary>
        ///     The DependencyProperty for the TableCell.TextAlignment property.
        /// </summary>
        /// <seealso cref="Paragraph.TextAlignmentProperty" />        
        public static readonly AttachedProperty<TextAlignment> TextAlignmentProperty = Block.TextAlignmentProperty.AddOwner<TableCell>();

        /// <summary>
        ///     The DependencyProperty for the TableCell.BorderThickness property.
        /// </summary>
        /// <seealso cref="Block.BorderThicknessProperty" />
        public static readonly StyledProperty<Thickness> BorderThicknessProperty = Block.BorderThicknessProperty.AddOwner<TableCell>();

        /// <summary>
        ///     The DependencyProperty for the TableCell.FlowDirection property.
        /// </summary>
        /// <seealso cref="Block.FlowDirectionProperty" />        
        public static readonly AttachedProperty<FlowDirection> FlowDirectionProperty = Block.FlowDirectionProperty.AddOwner<TableCell>();

        /// <summary>
        ///     The DependencyProperty for the TableCell.BorderBrush property.
        /// </summary>
        /// <seealso cref="Block.BorderBrushProperty" />
        public static readonly StyledProperty<IBrush?> BorderBrushProperty = Block.BorderBrushProperty.AddOwner<TableCell>();

        /// <summary>
        ///     The DependencyProperty for the TableCell.LineHeight property.
        /// </summary>
        /// <seealso cref="Block.LineHeightProperty" />        
        public static readonly AttachedProperty<double> LineHeightProperty = Block.LineHeightProperty.AddOwner<TableCell>();

        /// <summary>
        ///     Specifies the vertical alignment of <see cref="Blocks"/> content within a table cell.
        /// </summary>
        public static readonly StyledProperty<VerticalAlignment> VerticalAlignmentProperty =
            AvaloniaProperty.Register<TableCell, VerticalAlignment>(nameof(VerticalAlignment), VerticalAlignment.Top);

        static TableCell()
        {
            // Spans and the text-formatting properties are Locked. Padding, border thickness and
            // vertical alignment are Dirty. The border brush is Attached.
            PropertyValueStore.Set(ColumnSpanProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(RowSpanProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(PaddingProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(BorderThicknessProperty, AttachmentFlags.Dirty);
            PropertyValueStore.Set(BorderBrushProperty, AttachmentFlags.Attached);
            PropertyValueStore.Set(TextAlignmentProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(FlowDirectionProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(LineHeightProperty, AttachmentFlags.Locked);
            PropertyValueStore.Set(VerticalAlignmentProperty, AttachmentFlags.Dirty);
        }

        /// <summary>
        ///     Gets a reference to TableCell's list of Blocks.
        /// </summary>
        public BlockCollection Blocks => _blocks ??= new(this);

        private static int CoerceColumnSpan(AvaloniaObject element, int value)
        {
            // Spans are at least 1, for example 0 or -2 both give 1. The default of 1 already
            // satisfies this.
            return Math.Max(1, value); // columnSpan should be a positive value
        }

        private static int CoerceRowSpan(AvaloniaObject element, int value)
        {
            // Same rule as ColumnSpan: 0 or any negative row count becomes 1.
            return Math.Max(1, value); // rowSpan should be a positive value
        }

        /// <summary>
        ///     Specifies the Padding inside the block.
        /// </summary>
        /// <remarks>
        ///     Padding in addition to explicit margin. If not specified
        ///     padding is assumed to be 0.
        /// </remarks>
        /// <seealso cref="Block.PaddingProperty" />
        public Thickness Padding
        {
            get { return GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }


        /// <summary>
        ///     Specifies the number of columns that a table cell should span.  
        /// </summary>
        /// <value>Values below 1 are coerced to 1.</value>
        public int ColumnSpan
        {
            get { return GetValue(ColumnSpanProperty); }
            set { SetValue(ColumnSpanProperty, value); }
        }

        /// <summary>
        ///     Specifies the number of rows that a table cell should span.
        /// </summary>
        /// <value>Values below 1 are coerced to 1.</value>
        public int RowSpan
        {
            get { return GetValue(RowSpanProperty); }
            set { SetValue(RowSpanProperty, value); }
        }
        
        /// <summary>
        ///     Specifies the thickness of the table cell's border.
        /// </summary>
        /// <remarks>
        ///     If not specified, the default value of Thickness(0 , 0, 0, 0) is assumed.
        /// </remarks>
        /// <seealso cref="Block.BorderThicknessProperty" />
        public Thickness BorderThickness
        {
            get { return GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        ///     Specifies the brush that is used to draw the border of the table cell.
        /// </summary>
        /// <seealso cref="Block.BorderBrushProperty" />
        public IBrush? BorderBrush
        {
            get { return GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }


        /// <summary>
        ///     Specifies TextAlignment applied to the content of this cell.
        /// </summary>
        /// <seealso cref="Paragraph.TextAlignmentProperty" />
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }


        /// <summary>
        ///     Specifies flow direction of the text in a paragraph.
        /// </summary>
        /// <seealso cref="Block.FlowDirectionProperty" />
        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }


        /// <summary>
        ///     Specifies the distance between two consecutive lines of text.
        /// </summary>
        /// <seealso cref="Block.LineHeightProperty" />
        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        /// <summary>
        ///     Vertical alignment of a block element within the container.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get { return GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// Back-reference to the containing row, settable only inside this assembly; it is null
        /// until assigned.
        /// </summary>
        internal TableRow? RowOwner { get; set; }

        void IAddChild<Block>.AddChild(Block child)
        {
            // Unlike Section, adding a child here raises no ChildIndexChanged event.
            Blocks.Add(child);
        }

        void IAddChild<Avalonia.Controls.Control>.AddChild(Avalonia.Controls.Control child)
        {
            // Controls are stored wrapped in a BlockUIContainer, the same as in Section.
            Blocks.Add(new BlockUIContainer(child));
        }

        /// <summary>The text length of the <see cref="Blocks"/> sub-tree.</summary>
        internal override int GetTextLength() => _blocks?.GetTotalLength() ?? 0;
        /// <inheritdoc />
        protected override void MaterializePendingChildren() => Blocks.SyncToDocument();
    }
}
