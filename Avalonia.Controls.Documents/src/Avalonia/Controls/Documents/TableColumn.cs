using Avalonia.Controls;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    ///     Represents column formatting information for a <see cref="Table"/>.
    /// </summary>
    public class TableColumn : StyledElement
    {
        /// <summary>
        ///     The Width property defines the width assigned to the column.
        /// </summary>
        public static readonly StyledProperty<GridLength> WidthProperty = AvaloniaProperty.Register<TableColumn, GridLength>(
            nameof(Width));

        /// <summary>
        /// No default is given, so an unset Width is default(GridLength). Width changes carry the
        /// Dirty flag.
        /// </summary>
        static TableColumn()
        {
            PropertyValueStore.Set(WidthProperty, AttachmentFlags.Dirty);
        }

        /// <summary>
        ///     Width of the space contained within the column.
        /// </summary>
        /// <seealso cref="WidthProperty"/>
        public GridLength Width
        {
            get { return GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
    }
}
