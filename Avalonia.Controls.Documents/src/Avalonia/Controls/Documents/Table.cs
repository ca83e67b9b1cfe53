using System;
using System.ComponentModel;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    ///     Provides a block element that displays content in tabular form.
    /// </summary>
    public class Table : Block, IAddChild
    {
        /// <summary>
        /// Created on first access through RowGroups; GetTextLength reads the field, so a table
        /// without row groups reports length 0.
        /// </summary>
        private RichTextElementCollection<TableRowGroup>? _rowGroups;

        /// <summary>
        ///     Initializes a new instance of the Table class.
        /// </summary>
        public Table() { Columns = new TableColumnCollection(this); }

        /// <summary>
        ///      The DependencyProperty for <see cref="CellSpacing" /> property.
        ///      This property is not used in Avalonia.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly StyledProperty<double> CellSpacingProperty =
            AvaloniaProperty.Register<Table, double>(
                nameof(CellSpacing),
                defaultValue: 0,
                coerce: CoerceCellSpacing);

        /// <summary>
        ///     The DependencyProperty for <see cref="InsideBorderThickness" /> property.
        /// </summary>
        public static readonly StyledProperty<double> InsideBorderThicknessProperty =
            AvaloniaProperty.Register<Table, double>(nameof(InsideBorderThickness), 0);

        /// <summary>
        ///     The DependencyProperty for <see cref="InsideBorderBrush" /> property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> InsideBorderBrushProperty =
            AvaloniaProperty.Register<Table, IBrush?>(nameof(InsideBorderBrush));

        /// <summary>
        /// Counts column definitions only, not the cells in any row.
        /// </summary>
        public int ColumnCount => Columns.Count;
        
        /// <summary>
        ///     Table groups collection.
        /// </summary>
        /// <value>Table groups collection.</value>
        [Avalonia.Metadata.Content]
        public RichTextElementCollection<TableRowGroup> RowGroups => _rowGroups ??= new(this);

        /// <summary>
        /// Collection of <see cref="TableColumn"/> definitions for the table.
        /// </summary>

        public TableColumnCollection Columns { get;}

        /// <summary>
        ///     Static constructor for Table element.  Registers the property flags.
        /// </summary>
        static Table()
        {
            // Only the inside-border properties get the Attached flag; CellSpacing is not
            // registered here.
            PropertyValueStore.Set(InsideBorderThicknessProperty, AttachmentFlags.Attached);
            PropertyValueStore.Set(InsideBorderBrushProperty, AttachmentFlags.Attached);
        }

        /// <summary>
        ///     The CoerceCellSpacing implementation.
        /// </summary>
        private static double CoerceCellSpacing(AvaloniaObject table, double cellSpacing)
        {
            // Negative values become 0, for example -3 gives 0. Math.Max returns NaN when given
            // NaN, so NaN passes through unchanged.
            return Math.Max(0, cellSpacing);
        }

        internal void NotifyDocumentPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Changes on a table that is not attached to a document are not forwarded.
            if (IsAttachedToDocument)
                TextDocument?.RaisePropertyChanged(this, e);
        }

        /// <summary>
        ///     The CellSpacing property specifies the space between adjacent cells within a table. 
        ///     Negative values are coerced to 0; the default value is 0.
        ///     This property is not used in Avalonia.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double CellSpacing
        {
            get { return GetValue(CellSpacingProperty); }
            set { SetValue(CellSpacingProperty, value); }
        }

        /// <summary>
        ///     The width in device independent pixels of the inside borders of the table.
        /// </summary>
        /// <remarks>
        ///     The inside borders are the lines within the table, between rows and columns, not the outer edge of the table.
        /// </remarks>
        public double InsideBorderThickness
        {
            get { return GetValue(InsideBorderThicknessProperty); }
            set { SetValue(InsideBorderThicknessProperty, value); }
        }

        /// <summary>
        ///     A Brush that specifies the color of the inside borders of the table.
        /// </summary>
        /// <remarks>
        ///     The inside borders are the lines within the table, between rows and columns, not the outer edge of the table.
        /// </remarks>
        public IBrush? InsideBorderBrush
        {
            get { return GetValue(InsideBorderBrushProperty); }
            set { SetValue(InsideBorderBrushProperty, value); }
        }

        void IAddChild.AddChild(Object value)
        {
            // Values that are neither a TableRowGroup nor a TableColumn are ignored without an
            // error.
            if (value is TableRowGroup trg)
                RowGroups.Add(trg);
            else if (value is TableColumn tc)
                Columns.Add(tc);
        }

        /// <summary>The text length of the <see cref="RowGroups"/> sub-tree.</summary>
        internal override int GetTextLength() => _rowGroups?.GetTotalLength() ?? 0;

        /// <summary>
        /// A column's width changed: the table is laid out again.
        /// </summary>
        internal void OnColumnWidthChanged(AvaloniaPropertyChangedEventArgs e)
        {
            if (TextDocument is { } document && Model is { } node)
                document.RaiseNodeContentChanged(node);
        }
        /// <inheritdoc />
        protected override void MaterializePendingChildren() => RowGroups.SyncToDocument();
    }
}
