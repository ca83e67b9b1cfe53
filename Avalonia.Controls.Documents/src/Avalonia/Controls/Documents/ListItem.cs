using System.Collections.Generic;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Represents an element in a <see cref="List"/> business object that has list-item semantics.
    /// </summary>
    public class ListItem : RichTextElement, IAddChild<Block>, IAddChild<Control>
    {
        /// <summary>
        /// Defines the <see cref="Margin"/> property.
        /// </summary>
        public static new readonly StyledProperty<Thickness> MarginProperty =
            Block.MarginProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="Padding"/> property.
        /// </summary>
        public static new readonly StyledProperty<Thickness> PaddingProperty =
            Block.PaddingProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="BorderThickness"/> property.
        /// </summary>
        public static new readonly StyledProperty<Thickness> BorderThicknessProperty =
            Block.BorderThicknessProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="CornerRadius"/> property.
        /// </summary>
        public static new readonly StyledProperty<CornerRadius> CornerRadiusProperty =
            Block.CornerRadiusProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="BorderBrush"/> property.
        /// </summary>
        public static new readonly StyledProperty<IBrush?> BorderBrushProperty =
            Block.BorderBrushProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="TextAlignment"/> property.
        /// </summary>
        public static new readonly AttachedProperty<TextAlignment> TextAlignmentProperty =
            Block.TextAlignmentProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="FlowDirection"/> property.
        /// </summary>
        public static new readonly AttachedProperty<FlowDirection> FlowDirectionProperty =
            Block.FlowDirectionProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="LineHeight"/> property.
        /// </summary>
        public static new readonly AttachedProperty<double> LineHeightProperty =
            Block.LineHeightProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="TextIndent"/> property.
        /// </summary>
        public static new readonly StyledProperty<double> TextIndentProperty =
            Block.TextIndentProperty.AddOwner<ListItem>();

        /// <summary>
        /// Defines the <see cref="TabStopPositions"/> property.
        /// </summary>
        public static new readonly StyledProperty<IReadOnlyList<double>> TabStopPositionsProperty =
            Block.TabStopPositionsProperty.AddOwner<ListItem>();

        /// <summary>
        /// Created lazily by Blocks, so GetTextLength returns 0 until a block is added.
        /// </summary>
        private BlockCollection? _blocks;

        /// <summary>
        /// Gets or sets the amount of space between a visual object and an adjacent visual object.
        /// </summary>
        public new Thickness Margin
        {
            get => GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        /// <summary>
        /// Gets or sets the space between the inline content and the sides of its parent.
        /// </summary>
        public new Thickness Padding
        {
            get => GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets up to four <see cref="Thickness"/> values that describe
        /// the border thicknesses of a <see cref="ListItem" /> element.
        /// </summary>
        public new Thickness BorderThickness
        {
            get => GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets the radius of the container element's corners.
        /// </summary>
        public new CornerRadius CornerRadius
        {
            get => GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to draw the <see cref="BorderThickness"/> edges of a <see cref="ListItem" /> element.
        /// </summary>
        public new IBrush? BorderBrush
        {
            get => GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the horizontal alignment characteristics applied to a <see cref="ListItem" /> element that
        /// is being displayed.
        /// </summary>
        /// <remarks>
        /// This is an attached property
        /// that inherits its value.  The initial value is set on the field level.
        /// </remarks>
        public new TextAlignment TextAlignment
        {
            get => GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating in what direction text and other user interface (UI) elements
        /// flow within a <see cref="ListItem" /> element that displays text.
        /// </summary>
        public new FlowDirection FlowDirection
        {
            get => GetValue(FlowDirectionProperty);
            set => SetValue(FlowDirectionProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the line height to use for lines within a <see cref="ListItem"/> element that displays text.
        /// </summary>
        public new double LineHeight
        {
            get => GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the distance to indent the first line of text in a <see cref="ListItem" /> element that displays text.
        /// </summary>
        public new double TextIndent
        {
            get => GetValue(TextIndentProperty);
            set => SetValue(TextIndentProperty, value);
        }

        /// <summary>
        /// Gets or sets the positions, in device-independent units (1/96th inch),
        /// at which hard tab stops occur.
        /// </summary>
        public new IReadOnlyList<double>? TabStopPositions
        {
            get => GetValue(TabStopPositionsProperty);
            set => SetValue(TabStopPositionsProperty, value);
        }

        /// <summary>
        /// Gets a collection of child <see cref="Block"/>
        /// elements.
        /// </summary>
        public BlockCollection Blocks => _blocks ??= new BlockCollection(this);

        /// <summary>
        /// Gets the parent <see cref="List"/> element of this
        /// <see cref="ListItem"/>.
        /// </summary>
        public List? List => Parent as List;

        /// <summary>
        /// Lets markup place blocks directly inside a ListItem.
        /// </summary>
        void IAddChild<Block>.AddChild(Block block)
        {
            Blocks.Add(block);
        }

        /// <summary>
        /// A bare control is wrapped in a BlockUIContainer, because Blocks only holds Block
        /// elements.
        /// </summary>
        void IAddChild<Control>.AddChild(Control block)
        {
            Blocks.Add(new BlockUIContainer(block));
        }

        /// <summary>
        /// Length is the combined text length of the child blocks; an item with no blocks has
        /// length 0.
        /// </summary>
        internal override int GetTextLength() => _blocks?.GetTotalLength() ?? 0;

        /// <summary>
        /// Accessing Blocks creates the collection if needed before syncing it to the document.
        /// </summary>
        protected override void MaterializePendingChildren()
        {
            Blocks.SyncToDocument();
        }
    }
}
