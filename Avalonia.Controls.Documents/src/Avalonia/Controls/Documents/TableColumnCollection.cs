/*
 * Mirrors a table's column list into the table's child collection and forwards column width
 * changes to the table.
 */
using Avalonia.Collections;
using Avalonia.LogicalTree;

namespace Avalonia.Controls.Documents
{
    public class TableColumnCollection : AvaloniaList<TableColumn>
    {
        private readonly Table _table;

        public TableColumnCollection(Table table)
        {
            _table = table;
            // With Remove as the reset behavior, clearing reports each column as removed, so every
            // column passes through OnColumnRemoved. A reset notification would throw instead.
            ResetBehavior = ResetBehavior.Remove;

            this.ForEachItem(OnColumnAdded, OnColumnRemoved, () => throw new System.NotSupportedException());
        }

        /// <summary>
        /// Gets the table <see cref="Table"/> that owns this collection.
        /// </summary>
        internal Table OwnerTable => _table;

        private void OnColumnAdded(TableColumn column)
        {
            OwnerTable.ChildCollection.Add(column);
            column.PropertyChanged += OnColumnPropertyChanged;
        }

        private void OnColumnRemoved(TableColumn column)
        {
            column.PropertyChanged -= OnColumnPropertyChanged;
            OwnerTable.ChildCollection.Remove(column);
        }

        /// <summary>
        /// Only Width changes are passed to the table; other property changes are ignored.
        /// </summary>
        private void OnColumnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == TableColumn.WidthProperty)
            {
                OwnerTable.OnColumnWidthChanged(e);
            }
        }
    }
}
